/*
 * Shows a season event offer for one buyable card part and buys it on click. ProcessData takes the
 * event's first buyable card, looks up its card to fill the title, price and date texts, and
 * starts loading two decoration images. Update refreshes the countdown every frame and closes the
 * popup once the interval time goes negative. OnClick sends the purchase of one part through
 * SeasonEventManager and then closes.
 */
using System;
using System.Collections;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SeasonBuyEventPopup : AbstractNotification<SeasonEventNotificationData> {
	public Text ButtonLabel;
	public CardViewModel Card;
	public Text ContentLabel;
	public Image CurrencySprite;
	public Image LowerRightIcon;
	public Text TimerLabel;
	public Text TitleLabel;
	public Image UpperLeftIcon;

	private VOSeasonBuyableCard buyableCard;
	private VOSeasonEvent currentEvent;
	private Texture2D lowerRightTexture;
	private SeasonEventNotificationData notification;
	private Texture2D upperLeftTexture;

	private bool cachingEnabled;

	public void OnClick() {
		// Buys exactly one part of the offered card and closes right after the call.
		ServiceLocator.Instance.GetService<SeasonEventManager>().BuyCardPart(buyableCard.CardId, 1);
		OnClose();
	}

	public void OnClose() {
		Close();
		Manager.CloseCurrentPopup();
	}

	/// <summary>
	/// Empty override, so no notification buttons are added here; the popup relies on its own
	/// OnClick and OnClose.
	/// </summary>
	protected override void AddButton(NotificationButton buttonInfo) {}

	protected override void ProcessData(SeasonEventNotificationData data) {
		this.cachingEnabled = !Application.isEditor;

		notification = data;
		currentEvent = notification.Event;
		// Only the first buyable card is offered, and an event with none throws here.
		buyableCard = currentEvent.BuyableCards[0];
		Card.Card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(buyableCard.CardId);
		TitleLabel.text = Loca.Get(data.Title);
		String startDate = DateUtils.FormatDateOnlyString(currentEvent.StartDate);
		String endDate = DateUtils.FormatDateOnlyString(currentEvent.EndDate);
		// Replaces the %%price%%, %%startdate%% and %%enddate%% placeholders in the localized
		// text. The price comes from the looked-up card's Price, not from buyableCard.
		ContentLabel.text = Loca.Get(data.TextString1).Replace("%%price%%", Card.Card.Price.Price.ToString()).Replace("%%startdate%%", startDate).Replace("%%enddate%%", endDate);
		ButtonLabel.text = Loca.Get("season_buy_event_button").Replace("%%price%%", Card.Card.Price.Price.ToString());

		StartCoroutine(LoadUpperLeftDeco());
		StartCoroutine(LoadLowerRightDeco());
	}

	/// <summary>
	/// Reuses a texture kept on this instance from an earlier load. Otherwise it requests the
	/// image, and the callback stores the texture and sets the sprite.
	/// </summary>
	private IEnumerator LoadLowerRightDeco() {
		if(this.lowerRightTexture == null) {
			ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notification.LowerRightDecoUrl, LoadLowerRightDecoCallback);
			yield return null;
		} else {
			LowerRightIcon.sprite = Sprite.Create(lowerRightTexture, new Rect(0, 0, lowerRightTexture.width, lowerRightTexture.height), new Vector2(0.5f, 0.5f));
		}
	}

	private void LoadLowerRightDecoCallback(Texture2D callbackTexture) {
		this.lowerRightTexture = callbackTexture;
		LowerRightIcon.sprite = Sprite.Create(lowerRightTexture, new Rect(0, 0, lowerRightTexture.width, lowerRightTexture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Same flow as the lower-right decoration, using the upper-left URL and texture.
	/// </summary>
	private IEnumerator LoadUpperLeftDeco() {
		if(this.upperLeftTexture == null) {
			ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notification.UpperLeftDecoUrl, LoadUpperLeftDecoCallback);
			yield return null;
		} else {
			UpperLeftIcon.sprite = Sprite.Create(upperLeftTexture, new Rect(0, 0, upperLeftTexture.width, upperLeftTexture.height), new Vector2(0.5f, 0.5f));
		}
	}

	private void LoadUpperLeftDecoCallback(Texture2D callbackTexture) {
		this.upperLeftTexture = callbackTexture;
		UpperLeftIcon.sprite = Sprite.Create(upperLeftTexture, new Rect(0, 0, upperLeftTexture.width, upperLeftTexture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Reads buyableCard, so it depends on ProcessData having run first.
	/// </summary>
	private void Update() {
		TimerLabel.text = DateUtils.FormatDeltaDaysString(buyableCard.IntervalDeltaTime);
		if(buyableCard.IntervalDeltaTime < 0) {
			OnClose();
		}
	}
}
