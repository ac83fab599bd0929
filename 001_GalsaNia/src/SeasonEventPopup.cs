/*
 * Shows a season event popup: title and texts, the end date and remaining time, the event
 * currency, reward markers and a progress bar. ProcessData stores the notification data, hides the
 * decoration images and background, and fills labels, rewards and the bar from that data. LateInit
 * then starts four loaders that read image URLs from the stored data, so ProcessData must have run
 * first. Each loader either reuses a cached texture or asks ImageLoader for it and shows it in a
 * callback. OpenShop and OnClose close the popup, and OpenShop then publishes a navigation message
 * to the shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventPopup : AbstractNotification<SeasonEventNotificationData>
{
	/// <summary>
	/// Reward views pick a booster sprite from this list at index reward Value minus one, so Value
	/// 1 selects the first entry.
	/// </summary>
	public List<Sprite> BoosterImageTextures;
	public Image CurrencyTexture;
	public Image LowerBackgroundTexture;
	public Image LowerLeftDecoImageTexture;
	public Image LowerRightDecoImageTexture;
	public Image ProgressBar;
	public Text RemainingTimeLabel;
	/// <summary>
	/// One view per reward index. Its count also limits which bar segment CalculateProgressBarValue
	/// will interpolate.
	/// </summary>
	public List<SeasonEventRewardViewModel> RewardViewModels;
	public Text TextLabel1;
	public Text TextLabel2;
	public Text TextLabel3;
	public Text TitleLabel;
	public Image UpperLeftDecoImageTexture;
	public Image LowerCurrencyIconTexture;
	public Text LowerCurrencyLabel;	

	/// <summary>
	/// The texture fields act as caches: once a load callback has stored one, the matching loader
	/// shows it without a new request.
	/// </summary>
	protected Texture2D backgroundTexture;

	protected DateTime endDate;

	protected Texture2D lowerLeftDecoTexture;

	protected Texture2D lowerRightDecoTexture;

	protected SeasonEventNotificationData notificationData;

	/// <summary>
	/// Fill positions of the reward markers along the bar. Segment i runs from entry i to entry
	/// i+1, so at most five segments can be interpolated.
	/// </summary>
	protected readonly List<float> progressBarRewardOffsets = new List<float>
	{
		0f,
		0.08f,
		0.28f,
		0.48f,
		0.78f,
		1f
	};

	private Texture2D upperLeftDecoTexture;

	/// <summary>
	/// Runs this notification's own Close before asking the manager to close the current popup.
	/// </summary>
	public void OnClose()
	{
		Close();
		Manager.CloseCurrentPopup();
	}

	/// <summary>
	/// Filters by Building, Decoration and Landmark cards combined with bitwise OR, all within the
	/// Event group.
	/// </summary>
	public virtual void OpenShop()
	{
		OnClose();
		var action = new ShopWindowAction
		{
			Filter = new CardFilter(CardType.Building | CardType.Decoration | CardType.Landmark, CardGroup.Event)
		};
		// The popup closes first, and only then is navigation published through the message bus.
		var navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(navigate);
	}

	/// <summary>
	/// Left empty, so no buttons from the notification config are created for this popup.
	/// </summary>
	protected override void AddButton(NotificationButton buttonInfo)
	{
	}

	protected override void ProcessData(SeasonEventNotificationData data)
	{
		// Disabled decoration
		UpperLeftDecoImageTexture.gameObject.SetActive(false);
		LowerLeftDecoImageTexture.gameObject.SetActive(false);
		LowerRightDecoImageTexture.gameObject.SetActive(false);
		
		// Disabled background
		LowerBackgroundTexture.enabled = false;

		// LateInit's loaders and SetupRewards both read this field, so it has to be set here.
		notificationData = data;

		// EndTimeDelta is in seconds from now. For example, 86400 gives the same clock time
		// tomorrow.
		endDate = DateTime.Now.AddSeconds(data.EndTimeDelta);
		TitleLabel.text = Loca.Get(notificationData.Title);
		TextLabel1.text = Loca.Get(notificationData.TextString1);
		TextLabel2.text = Loca.Get(notificationData.TextString2);
		// Only the third text carries the %%endDate%% token, which is replaced by the date part of
		// endDate.
		TextLabel3.text = Loca.Get(notificationData.TextString3).Replace("%%endDate%%", DateUtils.DateOnlyString(endDate));
		// The remaining time is formatted from the raw delta, not from endDate.
		RemainingTimeLabel.text = DateUtils.FormatDeltaDaysString(notificationData.EndTimeDelta);
		LowerCurrencyLabel.text = StringUtils.FormatNumber(notificationData.CurrencyProgress);
		var currencySprite = ServiceLocator.Instance.GetService<SeasonEventManager>().CurrencySprite;
		// Both currency images get their own sprite, built from the full currency texture with a
		// centred pivot.
		CurrencyTexture.sprite = Sprite.Create(currencySprite, new Rect(0, 0, currencySprite.width, currencySprite.height), new Vector2(0.5f, 0.5f));
		LowerCurrencyIconTexture.sprite = Sprite.Create(currencySprite, new Rect(0, 0, currencySprite.width, currencySprite.height), new Vector2(0.5f, 0.5f));

		// Must run before the bar is computed, and needs at least RewardViewModels.Count entries
		// in Rewards.
		SetupRewards();

		ProgressBar.fillAmount = CalculateProgressBarValue();
	}

	/// <summary>
	/// Each loader re-activates the image that ProcessData hid once a texture is available.
	/// </summary>
	protected override void LateInit()
	{
		StartCoroutine(LoadBackground());
		StartCoroutine(LoadUpperLeftDeco());
		StartCoroutine(LoadLowerLeftDeco());
		StartCoroutine(LoadLowerRightDeco());
	}

	protected virtual float CalculateProgressBarValue()
	{
		float value;
		int i = 0;
		// Stops at the first reward whose Target is still above the progress. If every target is
		// reached, it stops at the last reward. With no rewards, i stays 0.
		for (int index = 0; index < notificationData.Rewards.Count; index++)
		{
			if (notificationData.CurrencyProgress >= notificationData.Rewards[index].Target && index != notificationData.Rewards.Count - 1)
			{
				continue;
			}
			i = index;
			break;
		}
		if (i < RewardViewModels.Count)
		{
			// The segment is measured from the previous reward's target, or from 0 for the first
			// reward. Example: targets 100, 200, 400 and progress 250 give i=2, span 200, progress
			// 50, ratio 0.25, and value 0.28 + 0.25 × 0.2 = 0.33.
			float target = notificationData.Rewards[i].Target - ((i > 0) ? notificationData.Rewards[i - 1].Target : 0);
			float currencyProgress = notificationData.CurrencyProgress - ((i > 0) ? notificationData.Rewards[i - 1].Target : 0);
			float ratio = currencyProgress / target;
			value = progressBarRewardOffsets[i] + ratio * (progressBarRewardOffsets[i + 1] - progressBarRewardOffsets[i]);
		}
		else
		{
			// i is past the last reward view, so the bar is shown full.
			value = 1f;
		}
		// Past the last target the ratio exceeds 1, and clamping keeps the fill at 1.
		return Mathf.Clamp01(value);
	}

	protected IEnumerator LoadBackground()
	{
		// Without a cached texture, the image is requested by URL and shown by the callback. With
		// one, it is shown at once. The coroutine yields once and ends without waiting for the
		// load.
		if (backgroundTexture == null)
		{
			ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.BackgroundUrl, LoadBackgroundCallback);
		}
		else
		{
			LowerBackgroundTexture.enabled = true;
			LowerBackgroundTexture.sprite = Sprite.Create(backgroundTexture, new Rect(0, 0, backgroundTexture.width, backgroundTexture.height), new Vector2(0.5f, 0.5f));
		}
		yield return null;
	}

	/// <summary>
	/// Caches the texture, so a later LoadBackground skips the request, then enables the background
	/// that ProcessData disabled.
	/// </summary>
	protected void LoadBackgroundCallback(Texture2D callbackTexture)
	{
		backgroundTexture = callbackTexture;
		LowerBackgroundTexture.enabled = true;
		LowerBackgroundTexture.sprite = Sprite.Create(backgroundTexture, new Rect(0, 0, backgroundTexture.width, backgroundTexture.height), new Vector2(0.5f, 0.5f));
	}

	protected IEnumerator LoadLowerLeftDeco()
	{
		// Same cache-or-request pattern as LoadBackground, for the lower left decoration.
		if (lowerLeftDecoTexture == null)
		{
			ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.LowerLeftDecoUrl, LoadLowerLeftDecoCallback);
		}
		else
		{
			LowerLeftDecoImageTexture.gameObject.SetActive(true);
			LowerLeftDecoImageTexture.sprite = Sprite.Create(lowerLeftDecoTexture, new Rect(0, 0, lowerLeftDecoTexture.width, lowerLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
		}
		yield return null;
	}

	protected void LoadLowerLeftDecoCallback(Texture2D callbackTexture)
	{
		lowerLeftDecoTexture = callbackTexture;
		LowerLeftDecoImageTexture.gameObject.SetActive(true);
		LowerLeftDecoImageTexture.sprite = Sprite.Create(lowerLeftDecoTexture, new Rect(0, 0, lowerLeftDecoTexture.width, lowerLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
	}

	protected IEnumerator LoadLowerRightDeco()
	{
		// Same cache-or-request pattern, for the lower right decoration.
		if (lowerRightDecoTexture == null)
		{
			ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.LowerRightDecoUrl, LoadLowerRightDecoCallback);
		}
		else
		{
			LowerRightDecoImageTexture.gameObject.SetActive(true);
			LowerRightDecoImageTexture.sprite = Sprite.Create(lowerRightDecoTexture, new Rect(0, 0, lowerRightDecoTexture.width, lowerRightDecoTexture.height), new Vector2(0.5f, 0.5f));
		}
		yield return null;
	}

	protected void LoadLowerRightDecoCallback(Texture2D callbackTexture)
	{
		lowerRightDecoTexture = callbackTexture;
		LowerRightDecoImageTexture.gameObject.SetActive(true);
		LowerRightDecoImageTexture.sprite = Sprite.Create(lowerRightDecoTexture, new Rect(0, 0, lowerRightDecoTexture.width, lowerRightDecoTexture.height), new Vector2(0.5f, 0.5f));
	}

	protected IEnumerator LoadUpperLeftDeco()
	{
		// Same cache-or-request pattern, for the upper left decoration.
		if (upperLeftDecoTexture == null)
		{
			ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(notificationData.UpperLeftDecoUrl, LoadUpperLeftCallback);
		}
		else
		{
			UpperLeftDecoImageTexture.gameObject.SetActive(true);
			UpperLeftDecoImageTexture.sprite = Sprite.Create(upperLeftDecoTexture, new Rect(0, 0, upperLeftDecoTexture.width, upperLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
		}
		yield return null;
	}

	protected void LoadUpperLeftCallback(Texture2D callbackTexture)
	{
		upperLeftDecoTexture = callbackTexture;
		UpperLeftDecoImageTexture.gameObject.SetActive(true);
		UpperLeftDecoImageTexture.sprite = Sprite.Create(upperLeftDecoTexture, new Rect(0, 0, upperLeftDecoTexture.width, upperLeftDecoTexture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Pairs view i with reward i and passes the current progress, so each view can mark whether
	/// its target is reached.
	/// </summary>
	protected virtual void SetupRewards()
	{
		for (int i = 0; i < RewardViewModels.Count; i++)
		{
			RewardViewModels[i].Setup(notificationData.Rewards[i], notificationData.CurrencyProgress, this);
		}
	}
}
