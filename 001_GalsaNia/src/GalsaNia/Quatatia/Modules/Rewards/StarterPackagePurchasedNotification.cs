/*
 * Handles the backend notification that follows a starter pack purchase. ProcessData asks, over
 * the message bus, for the user's cards to be reloaded and refreshes the balance, so granted items
 * show up. Close saves the PlayerPrefs key "StarterPackagePurchased" as 1 and publishes
 * UpdateStarterPackageButton so the starter pack button can react. The data class adds a reward
 * list to the base notification data.
 */
using Galsania.Quatatia.Modules.Achievements;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class StarterPackagePurchasedNotification : BackendNotification<StarterPackagePurchasedNotificationData>
    {
        public ListConfig RewardList;

        public Text Title;
        public Text Content;
        public Text RewardTitle;

        private List<VOReward> _rewards = new List<VOReward>();

        private ListProvider<VOReward, RewardViewModel> _rewardContentProvider;

        public override void Close()
        {
            base.Close();

            // The key is written before the message is published, so a handler that reads
            // PlayerPrefs afterwards already sees 1.
            PlayerPrefs.SetInt("StarterPackagePurchased", 1);
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new UpdateStarterPackageButton(this));
        }

        protected override void ProcessData(StarterPackagePurchasedNotificationData data)
        {
            base.ProcessData(data);

            // Runs after base.ProcessData, then publishes a card reload request and refreshes the
            // balance provider.
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish<UserCardsUpdateRequired>(new UserCardsUpdateRequired(this));
            ServiceLocator.Instance.GetService<IBalanceProvider>().RefreshBalance();
        }
    }

    public class StarterPackagePurchasedNotificationData : BackendNotificationData
    {
        /// <summary>
        /// Rewards sent with the notification data.
        /// </summary>
        public List<VOReward> Rewards { get; set; }
    }
}
