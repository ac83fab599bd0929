/*
 * Shows one spawned reward marker: its currency icon, reward image and amount, an optional glow,
 * and, for card part rewards, a bar with collected versus needed parts. Setup stores the reward
 * and the owning popup before SetupInternal reads them.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventReward : MonoBehaviour 
{
	public Image CurrencySprite;
	public Image RewardSprite;
	public Text AmountLabel;
	public Transform GlowTransform;
	public ProgressBar Progressbar;
	public Text ProgressLabel;
	public GameObject Background;

	private SeasonEventPopup basePopup;
	private VOSeasonEventReward reward;

	public void Setup(VOSeasonEventReward reward, SeasonEventPopup basePopup, bool showGlow)
	{
		this.reward = reward;
		this.basePopup = basePopup;
		SetupInternal();

		// The glow is chosen by the caller. SeasonEventPopup2 passes true only for the highest
		// reached reward.
		GlowTransform.gameObject.SetActive(showGlow);

		// The background is hidden first and shown again only for card rewards.
		Background.SetActive(false);
		
		if (reward.Type == RewardType.Card)
		{
			Background.SetActive(true);
			Progressbar.gameObject.SetActive(true);
			var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(reward.Value);
			// Only cards of type Part get the count bar, for example 4 / 10 parts as 0.4.
			if (card.type == CardType.Part)
			{
				Progressbar.CurrentAmount = Mathf.Clamp01(card.Count / (float)card.parts.Value);
				ProgressLabel.text = card.Count + " / " + card.parts;
			}
			else
			{
				Progressbar.gameObject.SetActive(false);
			}
		}
		else
		{
			Progressbar.gameObject.SetActive(false);
		}
	}

	private void SetupInternal()
	{
		var currencySprite = ServiceLocator.Instance.GetService<SeasonEventManager>().CurrencySprite;
		CurrencySprite.sprite = Sprite.Create(currencySprite, new Rect(0, 0, currencySprite.width, currencySprite.height), new Vector2(0.5f, 0.5f));

		switch (reward.Type)
		{
			case RewardType.Booster:
				AmountLabel.text = reward.Target.ToString();
				// Value is one-based, so the sprite is taken at Value minus one.
				RewardSprite.sprite = basePopup.BoosterImageTextures[reward.Value - 1];
				break;
			case RewardType.Card:			
				// The localized text's [value] placeholder receives the target amount.
				AmountLabel.text = Loca.Get("repeat_event_reward_part").Replace("[value]", reward.Target.ToString());
				var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(reward.Value);
				var rewardImage = CardUtils.GetCardImageSprite(card);
				RewardSprite.sprite = rewardImage.Sprite;
				break;
		}
	}
}
