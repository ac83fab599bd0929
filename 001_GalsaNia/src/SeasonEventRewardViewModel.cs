/*
 * Shows one fixed reward slot: a check mark when progress has reached its target, the target
 * amount, the currency icon and the reward icon. Setup stores its inputs before SetupInternal uses
 * them.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventRewardViewModel : MonoBehaviour 
{
	public Transform CheckTransform;
	public Image CurrencyIcon;
	public Image Icon;
	public Text TargetAmountLabel;

	private SeasonEventPopup basePopup;
	private int progress;
	private VOSeasonEventReward reward;

	public void Setup(VOSeasonEventReward reward, int progress, SeasonEventPopup basePopup)
	{
		this.reward = reward;
		this.progress = progress;
		this.basePopup = basePopup;
		SetupInternal();
	}

	private void SetupInternal()
	{
		// The check shows when progress equals the target too.
		CheckTransform.gameObject.SetActive(reward.Target <= progress);
		TargetAmountLabel.text = reward.Target.ToString();
		
		// currency icon
		var currencySprite = ServiceLocator.Instance.GetService<SeasonEventManager>().CurrencySprite;
		CurrencyIcon.sprite = Sprite.Create(currencySprite, new Rect(0, 0, currencySprite.width, currencySprite.height), new Vector2(0.5f, 0.5f));

		// reward icon
		switch (reward.Type)
		{
			case RewardType.Booster:
				// Value is one-based into the popup's booster sprite list.
				Icon.sprite = basePopup.BoosterImageTextures[reward.Value-1];
				break;
			case RewardType.Card:
				var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(reward.Value);
				var animationFrame = CardUtils.GetCardAnimationFrame(CardUtils.GetSearchNameForCard(card, false));                
				Icon.sprite = animationFrame.Sprite;
                // Aspect preservation is switched off so SetNativeSize sets the rect to the
                // sprite's own size, then switched back on for drawing.
                Icon.preserveAspect = false;
                Icon.SetNativeSize();                
                Icon.preserveAspect = true;                

                var modelWidth = 171;
                var modelHeight = 169;
                // Each axis is capped on its own at 171 by 169. For example, a 200 by 100 icon
                // becomes 171 by 100, and preserveAspect then fits the sprite inside.
                if (Icon.rectTransform.sizeDelta.x > modelWidth)
                    Icon.rectTransform.sizeDelta = new Vector2(modelWidth, Icon.rectTransform.sizeDelta.y);

                if (Icon.rectTransform.sizeDelta.y > modelHeight)
                    Icon.rectTransform.sizeDelta = new Vector2(Icon.rectTransform.sizeDelta.x, modelHeight);                
                
				break;
		}
	}
}
