/*
 * Shows one selectable reward in the season event choice popup. Setup fills the image, name and
 * required currency amount and keeps the owning popup. OnClick reports this entry's reward back to
 * that popup, which then calls SetAsChoosen on every entry so the overlay appears only where the
 * reward is the same object.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventChooseRewardEntry : MonoBehaviour
{
	public Image ImageSprite;
	public Image CurrencySprite;
	public Text CurrencyLabel;
	public Text NameLabel;
	public GameObject ChoosenOverlay;
	public GameObject Background;

	private VOSeasonEventReward reward;
	private SeasonEventChooseRewardPopup basePopup;

	/// <summary>
	/// The overlay and background are reset first so a reused entry carries nothing over from an
	/// earlier reward; only the card branch turns the background back on.
	/// </summary>
	public void Setup(VOSeasonEventReward reward, SeasonEventChooseRewardPopup basePopup, SeasonEventNotificationData notificationData)
	{
		this.reward = reward;
		this.basePopup = basePopup;

        ChoosenOverlay.SetActive(false);

		// The target turns red when the progress falls short, e.g. target 50 with progress 40 is
		// red, while target 40 with progress 40 is black.
		CurrencyLabel.color = (reward.Target <= notificationData.CurrencyProgress) ? new Color(0, 0, 0) : new Color(1, 0, 0);
		CurrencyLabel.text = reward.Target.ToString();

		var currencyTexture = ServiceLocator.Instance.GetService<SeasonEventManager>().CurrencySprite;
		CurrencySprite.sprite = Sprite.Create(currencyTexture, new Rect(0f, 0f, currencyTexture.width, currencyTexture.height), new Vector2(0.5f, 0.5f));

        Background.SetActive(false);

		switch (reward.Type)
		{
		case RewardType.Booster:
			// Booster values are 1-based, so value 1 picks the first sprite and value 3 the third.
			ImageSprite.sprite = basePopup.BoosterImageTextures[reward.Value - 1];
            NameLabel.text = Loca.Get("booster_name").Replace("$quality", Loca.Get("booster_quality_" + reward.Value));
			break;
		case RewardType.Card:
			var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(reward.Value);
            NameLabel.text = card.Translation;
			SetAnimationFrame cardImage = CardUtils.GetCardImageSprite(card);
			ImageSprite.sprite = cardImage.Sprite;
            Background.SetActive(true);
			break;
		}
	}

	public void OnClick()
	{
		basePopup.OnChooseReward(this.reward);
	}

    public void SetAsChoosen(VOSeasonEventReward set)
    {
        // Casting both sides to object compares references, so a different reward instance with
        // equal data does not count as chosen.
        ChoosenOverlay.SetActive((object)set == (object)reward);
    }
}
