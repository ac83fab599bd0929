/*
 * Fills a payment popup from PaymentNotificationData: title and body text, one reward prefab per
 * reward, and an optional icon. Whether a reward list is present decides if the reward row is
 * shown and whether the popup is 800 or 600 units tall.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Rewards;

namespace Assets.Quatatia.Payment 
{
	public class PaymentNotification : AbstractNotification<GalsaNia.Assets.Quatatia.Payment.PaymentNotificationData> {

		public Text Content;

		public Text TitleLabel;

		public HorizontalLayoutGroup RewardContainer;

		public Image IconContainer;

		public GameObject RewardPrefab;

		public PaymentNotification(){
		}

		protected override void ProcessData(GalsaNia.Assets.Quatatia.Payment.PaymentNotificationData data) {
			TitleLabel.text = data.Title;
			Content.text = data.Content;

			// Clearing first keeps rewards from an earlier ProcessData call from piling up beside
			// the new ones.
			RewardContainer.transform.DestroyChildren();

			// A list that is not null but is empty still shows the container and still uses the
			// taller height.
			if(data.Rewards != null) {

				foreach (VOReward reward in data.Rewards) {

					GameObject prefabInstance = GameObject.Instantiate (RewardPrefab);
					RewardViewModel rewardViewModel = prefabInstance.GetComponent<RewardViewModel> ();
					rewardViewModel.Reward = reward;

					// Passing false keeps the prefab's local layout values instead of preserving
					// its world position.
					prefabInstance.transform.SetParent (RewardContainer.transform, false);

				}

				RewardContainer.gameObject.SetActive(true);
				SetHeight( 800 );

			} else {

				RewardContainer.gameObject.SetActive(false);
				SetHeight ( 600 );

			}

			if(data.Icon != null) {
				Sprite sprite = IconUtils.GetIcon(data.Icon);
				IconContainer.gameObject.SetActive(true);
				IconContainer.sprite = sprite;
			} else {
				IconContainer.gameObject.SetActive(false);
			}

		}

		private void SetHeight(int height) {

			RectTransform rect = GetComponent<RectTransform>();
			// Keeps the current width and changes only the height.
			rect.sizeDelta = new Vector2(rect.rect.width, height);

		}
		
	}
}
