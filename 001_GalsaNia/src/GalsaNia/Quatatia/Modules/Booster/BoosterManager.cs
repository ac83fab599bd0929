/*
 * Keeps the client's booster state in step with the server and the message bus. Public calls queue
 * requests through BoosterService. The service's completion events come back to private handlers,
 * which update the booster count or the current open booster and publish bus messages for the UI.
 * Opening a booster takes two round trips: openBooster completes, then getOpenBooster fetches the
 * game data. Initialization finishes at once from cached start data, and payment success messages
 * feed bought tries and bought boosters back into the same flow.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Booster.DataTransfer;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.Modules.StartData;
using System.Collections.Generic;
using System.Linq;
namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterManager : InitializableService, IBoosterManager
    {

        /// <summary>
        /// Notification type id whose handler is registered in the constructor.
        /// </summary>
        public const int EN_NOTIFICATION_TYPE_DAILY_BOOSTER = 140;

        private BoosterService _boosterService;
        /// <summary>
        /// Last booster count received; it is set only in getBoosterCount_OnComplete.
        /// </summary>
        private int _boostersAvailable;
        /// <summary>
        /// Current open booster, or null when the last getOpenBooster response had none.
        /// RevealCard, RevealRandomCards, RedeemCards and OnAnotherTryBought read it without a null
        /// check, so an open booster must be loaded before they run.
        /// </summary>
        private IBoosterGameData _boosterGameData;
        private ICardManager _cards;
        /// <summary>
        /// Prices from the last getOpenBooster response that had no open booster.
        /// </summary>
        private IEnumerable<VOBoosterPrice> _prices;
        private IBackendNotificationManager _notifications;
        private IStatistics _statistics;
        private StartDataManager _startDataManager;

        public BoosterManager(BoosterService service, ICardManager cards, IMessageBus bus, IBackendNotificationManager notifications, IStatistics statistics, StartDataManager startDataManager)
            : base(bus)
        {
            _startDataManager = startDataManager;
            _boosterService = service;
            _cards = cards;
            _notifications = notifications;
            _statistics = statistics;

            // For notification type 140 the handler builds a popup with one OK button. The button
            // label is padded with three spaces on each side. The content is two localized texts
            // separated by a blank line, and the notification's Id is copied into the popup data.
            _notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_DAILY_BOOSTER, notification =>
            {
                string icon = "booster";

                return new NotificationConfig(typeof(Scripts.DailyBoosterBackendNotification), new NotificationButton[]
                {
                        new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")
                }, new BackendNotificationData
                {
                    Content = Loca.Get("daily_booster_popup_description_above") + System.Environment.NewLine + System.Environment.NewLine + Loca.Get("daily_booster_popup_description_bottom"),
                    Title = Loca.Get("daily_booster_popup_description_title"),
                    Icon = icon,
                    Id = notification.Id
                });
            });

        }

        public override InitPriority Priority { get { return InitPriority.Low; } }
        public int BoostersAvailable { get { return _boostersAvailable; } }

        /// <summary>
        /// Removes exactly the handlers that InitializeSelf adds; if the two lists drift apart, a
        /// handler stays attached after teardown.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _boosterService.getBoosterCount.OnComplete -= getBoosterCount_OnComplete;
            _boosterService.getBoosterCount.OnError -= getBoosterCount_OnError;

            _boosterService.getOpenBooster.OnComplete -= getOpenBooster_OnComplete;
            _boosterService.getOpenBooster.OnError -= getOpenBooster_OnError;

            _boosterService.openBooster.OnComplete -= openBooster_OnComplete;
            _boosterService.openBooster.OnError -= openBooster_OnError;

            _boosterService.revealCard.OnComplete -= revealCard_OnComplete;
            _boosterService.revealCard.OnError -= revealCard_OnError;

            _boosterService.revealRandomBoosterCards.OnComplete -= revealRandomBoosterCards_OnComplete;
            _boosterService.revealRandomBoosterCards.OnError -= revealRandomBoosterCards_OnError;

            _boosterService.redeemCards.OnComplete -= redeemCards_OnComplete;
            _boosterService.redeemCards.OnError -= redeemCards_OnError;
        }

        protected override void InitializeSelf()
        {
            _boosterService.getBoosterCount.OnComplete += getBoosterCount_OnComplete;
            _boosterService.getBoosterCount.OnError += getBoosterCount_OnError;

            _boosterService.getOpenBooster.OnComplete += getOpenBooster_OnComplete;
            _boosterService.getOpenBooster.OnError += getOpenBooster_OnError;

            _boosterService.openBooster.OnComplete += openBooster_OnComplete;
            _boosterService.openBooster.OnError += openBooster_OnError;

            _boosterService.revealCard.OnComplete += revealCard_OnComplete;
            _boosterService.revealCard.OnError += revealCard_OnError;

            _boosterService.revealRandomBoosterCards.OnComplete += revealRandomBoosterCards_OnComplete;
            _boosterService.revealRandomBoosterCards.OnError += revealRandomBoosterCards_OnError;

            _boosterService.redeemCards.OnComplete += redeemCards_OnComplete;
            _boosterService.redeemCards.OnError += redeemCards_OnError;

            // Payment successes raised elsewhere feed back here: a bought try updates the reveals,
            // and a bought booster refreshes the count.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyAnotherTryResponse>>(OnAnotherTryBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyBoosterResponse>>(OnBoosterBought));


            // Seeds the count from cached start data instead of calling the server. This runs the
            // same handler that sets IsInitializedSelf, so initialization completes synchronously
            // here.
            getBoosterCount_OnComplete(_startDataManager.CachedResponse.Booster_getBoosterCount);
        }

        public void CheckForOpenBooster()
        {
            _boosterService.GetOpenBooster();
        }

        public void GetBoosterCount()
        {
            _boosterService.GetBoosterCount();
        }

        public void OpenBooster(int qualityId)
        {
            _boosterService.OpenBooster(qualityId);
        }

        public void RevealCard(int slotId)
        {
            // Counts drop locally before the request is sent. With RevealsLeft 1, a second call
            // made before the response arrives sees 0 and is ignored. CardRevealed later
            // overwrites both counts with the server's values.
            if (_boosterGameData.RevealsLeft > 0)
            {
                _boosterGameData.RevealsLeft--;
                _boosterGameData.CardsLeft--;

                _boosterService.RevealCard(_boosterGameData.BoosterId, slotId);
            }
        }

        public void RevealRandomCards(int boosterId)
        {
            if (_boosterGameData.RevealsLeft > 0)
            {
                // Takes four reveals and four cards up front but requires only one reveal left;
                // for example, RevealsLeft 4 becomes 0. It sends the boosterId argument rather
                // than the stored BoosterId, and the per-card responses then reset the counts.
                _boosterGameData.RevealsLeft -= 4;
                _boosterGameData.CardsLeft -= 4;

                _boosterService.RevealRandomCards(boosterId);
            }
        }

        public void RedeemCards(int boosterId)
        {
            // The redeem request is sent only once no reveals remain; otherwise the call does
            // nothing.
            if (_boosterGameData.RevealsLeft == 0)
            {
                _boosterService.RedeemCards(boosterId);
            }
        }

        /// <summary>
        /// Shared by single and random reveals; randomCard only tells listeners which path produced
        /// the message.
        /// </summary>
        private void CardRevealed(RevealCardResponse response, bool randomCard)
        {
            // A null or empty Error means success. On failure, the game data is not touched and no
            // message is published.
            if (response.Error != null && response.Error != string.Empty)
            {
                Logger.Log("[Error:r]Error trying to reveal booster card: " + response.Error);
                return;
            }

            // The server's values replace the locally decremented counts.
            _boosterGameData.RevealsLeft = response.RevealsLeft;
            _boosterGameData.CardsLeft = response.CardsLeft;
            _boosterGameData.RevealPrice = response.RevealPrice;

            _bus.Publish(new CardRevealedMessage(this, response.Card, response.SlotId, randomCard));
        }

        public int GetRevealedCardsCount()
        {
            int revealedCards = 0;
            if(_boosterGameData != null)
            {
                // Assumes four reveals per booster, so RevealsLeft 1 gives 3 revealed cards. With
                // no open booster the result is 0.
                revealedCards = 4 - _boosterGameData.RevealsLeft;
            }
            return revealedCards;
        }


        // CALLBACKS

        // Service

        private void getBoosterCount_OnComplete(GetBoosterCountResponse response)
        {
            // Called from server responses and once from InitializeSelf with cached start data.
            // Each call publishes the new count and marks the service initialized.
            _boostersAvailable = response.Count;

            _bus.Publish(new BoosterCountChangedMessage(this, _boostersAvailable));

            IsInitializedSelf = true;
        }

        private void getBoosterCount_OnError(WebError error)
        {
            Logger.Log("[Error:r]Error executing getBoosterCount: " + error.message);
        }

        private void getOpenBooster_OnError(WebError error)
        {
            Logger.Log("[Error:r]Error executing getOpenBooster: " + error.message);
        }

        private void getOpenBooster_OnComplete(GetOpenBoosterResponse response)
        {
            // Cleared first so that a response without an open booster leaves no stale game data
            // behind.
            _boosterGameData = null;

            if (response.Available)
            {
                // The response object itself becomes the game state, so later reveals and bought
                // tries change it in place.
                _boosterGameData = response;

                // BoosterId comes from the first card; with no cards it is 0.
                _boosterGameData.BoosterId = _boosterGameData.Cards.Count > 0 ? _boosterGameData.Cards[0].BoosterId : 0;

                foreach (VOBoosterListEntry entry in _boosterGameData.Names)
                {
                    // Each name entry gets its card object, looked up by CardId from the card
                    // manager.
                    entry.Card = _cards.GetCard(entry.CardId);
                }

                _bus.Publish(new BoosterOpenedMessage(this, _boosterGameData));
            }
            else
            {
                // No open booster, so the boosters and prices the player can choose from are
                // published instead.
                _prices = response.BoosterPrices;
                _bus.Publish(new BoostersReceivedMessage(this, response.Boosters, _prices));
            }
        }

        private void openBooster_OnError(WebError obj)
        {

        }

        /// <summary>
        /// Opening returns no game data. The handler counts the stat, then asks for the open
        /// booster, and that response publishes BoosterOpenedMessage.
        /// </summary>
        private void openBooster_OnComplete(object obj)
        {
            _statistics.IncrementStat("boosters_opened", 1);
            CheckForOpenBooster();
        }



        private void revealCard_OnError(WebError error)
        {
            Logger.Log("[Error:r]Error executing revealCard: " + error.message);
        }

        private void revealCard_OnComplete(RevealCardResponse response)
        {
            CardRevealed(response, false);
        }



        private void revealRandomBoosterCards_OnError(WebError error)
        {
            Logger.Log("[Error:r]Error trying to reveal random booster cards: " + error.message);
        }

        private void revealRandomBoosterCards_OnComplete(List<RevealCardResponse> response)
        {
            // Each list entry is handled like a single reveal. The counts end at the last entry's
            // values, and one CardRevealedMessage goes out per card.
            foreach (RevealCardResponse revealResponse in response)
            {
                CardRevealed(revealResponse, true);
            }
        }

        private void OnAnotherTryBought(PaymentSuccessMessage<BuyAnotherTryResponse> message)
        {
            // Reveals become 1 if the server reports one left, else 0.
            _boosterGameData.RevealsLeft = message.Response.Data.RevealLeft ? 1 : 0;

            _bus.Publish(new BoosterTryBoughtMessage(this));

            // When the purchase carried a slot, that slot is revealed right away; a negative
            // SlotId skips this. For example, reveal_left true gives RevealsLeft 1, then
            // RevealCard takes it back to 0 and sends the request.
            if (message.Response.Request is BuyAnotherTryRequest)
            {
                BuyAnotherTryRequest payRequest = (BuyAnotherTryRequest)message.Response.Request;

                if (payRequest.SlotId >= 0)
                {
                    RevealCard(payRequest.SlotId);
                }
            }
        }

        private void OnBoosterBought(PaymentSuccessMessage<BuyBoosterResponse> message)
        {
            // A bought booster changes the count, so the count is fetched again.
            GetBoosterCount();
        }

        private void redeemCards_OnError(WebError error)
        {
            Logger.Log("[Error:r]Error trying to redeem booster cards: " + error.message);
        }

        private void redeemCards_OnComplete(List<VOCard> cards)
        {
            // Redeemed cards are passed on as ICard, then the count is fetched again.
            _bus.Publish(new BoosterClosedMessage(this, cards.Cast<ICard>().ToList()));

            GetBoosterCount();
        }

    }
}
