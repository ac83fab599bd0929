/*
 * Variant of the season event popup that spawns reward markers from a prefab instead of using
 * fixed view models. ProcessData reads progress from SeasonEventManager and sorts rewards by
 * target. It then computes the bar, which also records the highest reward reached, before
 * SetupRewards spawns one marker per reward and lights that one. A preview of the reward card with
 * its collected parts follows. Any exception during this setup closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Cards;

public class SeasonEventPopup2 : SeasonEventPopup
{
	public Transform RewardPrefab;
	public ProgressBar CardPartsProgressBar;
	public Text CardPartsLabel;
	public Transform RewardParent;
	public CardViewModel RewardPreview;

	/// <summary>
	/// Markers spawned by the last SetupRewards call, destroyed before each rebuild.
	/// </summary>
	private List<SeasonEventReward> rewards;
	/// <summary>
	/// Index of the highest reached reward, or -1 if none. It is set by CalculateProgressBarValue
	/// and read by SetupRewards.
	/// </summary>
	private int glowRewardId;

	protected override void ProcessData(SeasonEventNotificationData data)
	{
		try
		{
			notificationData = data;
			// The progress in the notification data is replaced by the manager's current event
			// progress.
			notificationData.CurrencyProgress = ServiceLocator.Instance.GetService<SeasonEventManager>().GetEvent.Progress;
			// The bar and marker layout assume ascending targets.
			notificationData.Rewards.Sort(SortbyValue);
			endDate = DateTime.Now.AddSeconds(data.EndTimeDelta);

			TitleLabel.text = Loca.Get(notificationData.Title);
			TextLabel1.text = Loca.Get(notificationData.TextString1);
			RemainingTimeLabel.text = DateUtils.FormatDeltaDaysString(notificationData.EndTimeDelta);
		
			// No background loader is started here, unlike the base LateInit.
			StartCoroutine(LoadUpperLeftDeco());
			StartCoroutine(LoadLowerLeftDeco());
			StartCoroutine(LoadLowerRightDeco());

			// Must come before SetupRewards, because this call sets glowRewardId.
			ProgressBar.fillAmount = CalculateProgressBarValue();
			SetupRewards();

			var rewardCard = ServiceLocator.Instance.GetService<ICardManager>().GetCard(notificationData.Event.RewardCardId);
			RewardPreview.Card = rewardCard;

			// The fraction of collected parts, clamped to 0–1. For example, 3 of 10 gives 0.3.
			CardPartsProgressBar.CurrentAmount = Mathf.Clamp01((float)rewardCard.Count / rewardCard.parts.Value);
			CardPartsLabel.text = rewardCard.Count + " / " + rewardCard.parts;
		}
		catch (System.Exception)
		{
			// Fallback - penalty for messing up anything in the data is disabling the visualisation
			OnClose();
		}
	}

	private static int SortbyValue(VOSeasonEventReward a, VOSeasonEventReward b)
	{
		return a.Target.CompareTo(b.Target);
	}

	/// <summary>
	/// Same as the base, but the shop filter is narrowed to Landmark event cards.
	/// </summary>
	public override void OpenShop()
	{
		OnClose();
		var action = new ShopWindowAction
		{
			Filter = new CardFilter(CardType.Landmark, CardGroup.Event)
		};
		var navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(navigate);
	}

	/// <summary>
	/// Splits the bar into Rewards.Count + 1 equal parts and fills one part per reached reward,
	/// plus a fraction of the next. Example: targets 100, 200, 400 and progress 250 give parts of
	/// 0.25. Two are reached (0.5) and 50/200 of the third is added (0.0625), for 0.5625, with
	/// glowRewardId = 1.
	/// </summary>
	protected override float CalculateProgressBarValue()
	{
		glowRewardId = -1;
		float value = 0;
		float numberOfRewards = 1f / (notificationData.Rewards.Count + 1);
		for (int i = 0; i < notificationData.Rewards.Count; i++)
		{
			if (notificationData.CurrencyProgress >= notificationData.Rewards[i].Target)
			{
				value += numberOfRewards;
				glowRewardId = i;
			}
			else
			{
				// The fraction of the next part is measured from the previous target, or from 0
				// for the first reward.
				int previousValue = (i > 0) ? notificationData.Rewards[i - 1].Target : 0;
				value += numberOfRewards * (((float)notificationData.CurrencyProgress - previousValue) / ((float)notificationData.Rewards[i].Target - previousValue));
				break;
			}
		}

		// Reaching the last target fills the bar completely instead of leaving it at n/(n+1). With
		// no rewards, this index throws, and the catch in ProcessData closes the popup.
		if (notificationData.CurrencyProgress >= notificationData.Rewards[notificationData.Rewards.Count - 1].Target)
		{
			value = 1;
		}
		return Mathf.Clamp01(value);
	}

	protected override void SetupRewards()
	{
		if (rewards == null)
		{
			rewards = new List<SeasonEventReward>();
		}

		// Clears markers from any earlier call so they are not stacked.
		for (int i = 0; i < rewards.Count; i++)
		{
			Destroy(rewards[i].gameObject);
		}

		rewards.Clear();

		for (int i = 0; i < notificationData.Rewards.Count; i++)
		{
			// Spaces markers evenly over 740 units. With three rewards they sit at 185, 370 and
			// 555.
			float yPos = (740f / (notificationData.Rewards.Count + 1)) * (i + 1);

			var rewardTransform = Instantiate(RewardPrefab) as Transform;
			rewardTransform.parent = RewardParent;
			rewardTransform.localScale = Vector3.one;
			rewardTransform.localPosition = new Vector3(0f, yPos);

			var seasoneventReward = rewardTransform.GetComponent<SeasonEventReward>();
			rewards.Add(seasoneventReward);
			rewards[i].Setup(notificationData.Rewards[i], this, glowRewardId == i);
		}
	}

	public void OnRedeemReward()
	{
		OnClose();
		// Opens the reward choice popup with one button that has empty text, passing on the same
		// notification data.
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(SeasonEventChooseRewardPopup), new[] { new NotificationButton(string.Empty, null, true, null) }, notificationData)));
	}
}
