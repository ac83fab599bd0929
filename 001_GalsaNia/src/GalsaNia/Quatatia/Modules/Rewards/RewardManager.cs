/*
 * Grants rewards on the client and supplies level-unlock data. Rewards from LevelUp and
 * RewardsReceivedMessage bus messages and from GrantRewardsFromJson all pass through GrantRewards.
 * GrantRewards adds cards through the card manager and, for boosters, products and money, asks the
 * owning service to reload. Level-unlock rewards are fetched through the user service, cached in
 * _levelUnlockRewards and published on the bus. The _showLevelUpPreview flag makes the next
 * publish also open the preview popup. Backend notifications of type 131 become level-up popups.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardManager : IRewardManager
    {
        /// <summary>
        /// Backend notification type that is routed to buildLevelUpNotification through the handler
        /// registered in the constructor.
        /// </summary>
        public const int EN_NOTIFICATION_TYPE_LEVELUP = 131;
        /// <summary>
        /// The last fetched unlock rewards, reused as long as their OldLevel matches the user's
        /// current level.
        /// </summary>
        private ILevelUnlockRewards _levelUnlockRewards;
        /// <summary>
        /// Set by ShowLevelUpPreview and cleared by the first publish that shows the preview. A
        /// failed fetch is only logged, so the flag stays set until the next successful one.
        /// </summary>
        private bool _showLevelUpPreview;
        private UserService _userService;
        private IMessageBus _messageBus;
        private ICardManager _cardManager;
        private IUserLevelProvider _userLevel;
        private ISettingsManager _settings;
        private IBoosterManager _booster;
        private IProductManager _productManager;
        private IBalanceProvider _balanceProvider;

        /// <summary>
        /// All wiring happens here: the notification handler, the user-service completion and error
        /// callbacks, and both bus subscriptions. Rewards are therefore granted from construction
        /// on. notifications is used only here and is not stored.
        /// </summary>
        public RewardManager(UserService userService, IMessageBus messageBus, ICardManager cardManager, IUserLevelProvider userLevel, IBalanceProvider balanceProvider, IBackendNotificationManager notifications, ISettingsManager settings, IBoosterManager booster, IProductManager productManager)
        {
            _messageBus = messageBus;
            _cardManager = cardManager;
            _userLevel = userLevel;
            _userService = userService;
            _settings = settings;
            _booster = booster;
            _productManager = productManager;
            _balanceProvider = balanceProvider;

            notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_LEVELUP, buildLevelUpNotification);

            _userService.getLevelUnlockRewards.OnComplete += getLevelUnlockRewards_OnComplete;
            _userService.getLevelUnlockRewards.OnError += onError;

            _messageBus.Subscribe<LevelUp>(OnLevelUp);
            _messageBus.Subscribe<RewardsReceivedMessage>(OnRewardsReceived);
        }

        /// <summary>
        /// For example, after a fetch at level 5, further calls at level 5 republish the cache. A
        /// call at level 6 sends a new request, and its reply is published from
        /// getLevelUnlockRewards_OnComplete.
        /// </summary>
        public void GetLevelUnlockRewards()
        {
            if (_levelUnlockRewards != null && _levelUnlockRewards.OldLevel == _userLevel.Level.Level)
            {
                PublishLevelUnlockRewards();
            }
            else
            {
                _userService.GetLevelUnlockRewards();
            }
        }


        /// <summary>
        /// The flag must be set before the fetch, because a cached result is published
        /// synchronously inside GetLevelUnlockRewards.
        /// </summary>
        public void ShowLevelUpPreview()
        {
            _showLevelUpPreview = true;
            GetLevelUnlockRewards();
        }

        private void PublishLevelUnlockRewards()
        {
            _messageBus.Publish(new LevelUnlockRewardsChanged(this, _levelUnlockRewards));

            // Clearing the flag before the popup is published means the preview opens only once
            // per request.
            if (_showLevelUpPreview)
            {
                _showLevelUpPreview = false;
                _messageBus.Publish(new ShowPopupMessage(this, typeof(LevelUpPreviewNotification), new[]
                {
                    new NotificationButton(Loca.Get("close_button"), null, true, null, string.Empty)
                }, new LevelUpPreviewNotificationData
                {
                    PreviewRewards = _levelUnlockRewards,
                    LevelInfo = _userLevel.Level
                }));
            }
        }

        /// <summary>
        /// Class checks for the three card reward kinds come before any Type test; the remaining
        /// cases dispatch on Type. Types such as Premium or Xp fall through with no action.
        /// Booster, Product and Money entries do not apply their value locally; they only trigger a
        /// reload in the matching service.
        /// </summary>
        private void GrantRewards(IEnumerable<VOReward> rewards)
        {
            foreach (var reward in rewards)
            {
                if (reward is CardReward)
                {
                    var cardReward = (CardReward)reward;
                    Logger.Log("[User]Grant Card Reward: " + cardReward.Value.ToString());
                    // A CardReward adds its card's stack_size copies, a CardIdReward adds one
                    // copy, a CardAmountReward its amount.
                    _cardManager.AddCard(cardReward.Value, cardReward.Value.stack_size);
                }
                else if (reward is CardIdReward)
                {
                    var cardIdReward = (CardIdReward)reward;
                    Logger.Log("[User]Grant Card Reward: " + cardIdReward.Value.ToString());
                    // GetCard resolves the id to the card manager's card before one copy is added.
                    var card = _cardManager.GetCard(cardIdReward.Value);

                    _cardManager.AddCard(card, 1);
                }
                else if (reward is CardAmountReward)
                {
                    var cardAmountReward = (CardAmountReward)reward;
                    _cardManager.AddCard(_cardManager.GetCard(cardAmountReward.Value), cardAmountReward.Amount);
                }
                else if (reward.Type == RewardType.Booster)
                {
                    if (_booster != null)
                    {
                        _booster.GetBoosterCount();
                    }
                }
                else if (reward.Type == RewardType.StoredMoney)
                {
                    // StoredMoney rewards must be IntReward instances, otherwise the cast throws.
                    _messageBus.Publish(new ParkMoneyAddedMessage(this, ((IntReward)reward).Value));
                }
                else if (reward.Type == RewardType.UserTask)
                {
                    var taskReward = (UserTaskReward)reward;

                    // Publishes one message per generated task.
                    foreach (var task in taskReward.Value)
                    {
                        _messageBus.Publish(new UserTaskGeneratedMessage(this, task));
                    }
                }
                else if (reward.Type == RewardType.Product)
                {
                    _productManager.RefreshWarehouse();
                }
                else if (reward.Type == RewardType.Money)
                {
                    _balanceProvider.RefreshBalance();
                }
            }
        }

        private void onError(WebError error)
        {
            Logger.Log(error);
        }

        /// <summary>
        /// Rewards carried by a LevelUp message are granted as soon as it arrives.
        /// </summary>
        private void OnLevelUp(LevelUp levelUp)
        {
            GrantRewards(levelUp.Rewards);
        }

        private void OnRewardsReceived(RewardsReceivedMessage rewardsReceived)
        {
            GrantRewards(rewardsReceived.Rewards);
        }

        /// <summary>
        /// Stores the response as the new cache. It then replaces the response's cards with the
        /// card manager's instances, looked up by id, before publishing, so subscribers receive
        /// full card data.
        /// </summary>
        private void getLevelUnlockRewards_OnComplete(GetLevelUnlockRewardsResponse response)
        {
            _levelUnlockRewards = response;

            // get matching trading cards!
            var cards = new List<VOCard>();

            foreach (ICard card in _levelUnlockRewards.Cards)
            {
                cards.Add((VOCard)_cardManager.GetCard(card.Id));
            }

            _levelUnlockRewards.Cards = cards;

            PublishLevelUnlockRewards();
        }

        /// <summary>
        /// Deserializes the notification's result parameter into LevelUpInfo and swaps its cards
        /// for card manager instances, as for unlock rewards. Returns a popup config with one OK
        /// button, level-up priority and fireworks turned on.
        /// </summary>
        private NotificationConfig buildLevelUpNotification(VOBackendNotification notification)
        {
            var newLevelInfo = RemoteServices.Converter.DeserializeObject<LevelUpInfo>(notification.Params["result"].ToString(Newtonsoft.Json.Formatting.None));

            // get matching trading cards!
            var cards = new List<VOCard>();

            foreach (ICard card in newLevelInfo.Cards)
            {
                cards.Add((VOCard)_cardManager.GetCard(card.Id));
            }

            newLevelInfo.Cards = cards;
            // Any tracking exception is swallowed, so a failing tracker never prevents the popup
            // from being built.
            try
            {
                MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.LevelUp, newLevelInfo.NewLevel);
            }
            catch (System.Exception)
            {
            }

            return new NotificationConfig(typeof(LevelUpNotification), new[]
            {
                new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok"),
            }, new LevelUpNotificationData
            {
                LevelRewards = newLevelInfo,
                Id = notification.Id,
                Priority = PopupPriority.PRIORITY_LEVELUP,
                ShowFireworks = true
            });
        }

        /// <summary>
        /// Coin and premium gains are not applied locally; they trigger one balance refresh when
        /// either is non-zero. From the rewards array, only card and booster entries are converted
        /// and the rest are skipped. Their fields must hold integers, or int.Parse throws. For
        /// example, {"type":"card","value":"12","amount":"3"} becomes a CardAmountReward that adds
        /// three copies of card 12.
        /// </summary>
        public void GrantRewardsFromJson(JToken rewardJson)
        {
            int coinsRewarded = 0;
            int premiumRewarded = 0;

            if (rewardJson["balance_gain"] != null)
            {
                coinsRewarded = int.Parse(rewardJson["balance_gain"].ToString());
            }

            if (rewardJson["balance_premium_gain"] != null)
            {
                premiumRewarded = int.Parse(rewardJson["balance_premium_gain"].ToString());
            }

            if (coinsRewarded != 0 || premiumRewarded != 0)
            {
                ServiceLocator.Instance.GetService<IBalanceProvider>().RefreshBalance();
            }

            if (rewardJson["rewards"] != null)
            {
                JToken[] rewards = rewardJson["rewards"].ToArray();
                List<VOReward> voRewards = new List<VOReward>();
                for (int i = 0; i < rewards.Length; ++i)
                {
                    switch (rewards[i]["type"].ToString())
                    {
                        case "card":
                            CardAmountReward card = new CardAmountReward();
                            card.Type = RewardType.Card;
                            card.Amount = int.Parse(rewards[i]["amount"].ToString());
                            card.Value = int.Parse(rewards[i]["value"].ToString());
                            voRewards.Add(card);
                            break;
                        case "booster":
                            IntReward booster = new IntReward();
                            booster.Type = RewardType.Booster;
                            booster.Value = int.Parse(rewards[i]["value"].ToString());
                            voRewards.Add(booster);
                            break;
                    }
                }
                GrantRewards(voRewards);
            }
        }
    }
}
