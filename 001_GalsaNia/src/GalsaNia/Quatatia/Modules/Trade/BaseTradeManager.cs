/*
 * Base class for a trade manager, generic over the tradable type. Request methods call
 * TradeService, and the matching OnComplete handlers rebuild the cached slot and offer lists and
 * announce each change on the message bus. Placing and accepting offers goes through the payment
 * manager, and its success messages come back as bus subscriptions. Declining and cancelling first
 * show a confirmation popup and keep the offer id in a shared field until the user confirms.
 * Subclasses supply the notification type and the hooks that read extra JSON into slots, offers
 * and returned cards.
 */
using System;
using GalsaNia.Core.WebServices;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Trade
{
    public abstract class BaseTradeManager<TTradable> : InitializableService,
                                                        ITradeManager<TTradable>
        where TTradable : ITradable
    {
        TradeService _service;
        List<VOTradeSlot<TTradable>> _tradeSlots;
        protected TradePaymentService _paymentService;
        protected IPaymentManager _payment;
        List<VOTradeOffer<TTradable>> _offers;
        /// <summary>
        /// Holds the id of the offer awaiting confirmation in the decline or cancel popup. A later
        /// DeclineOffer or CancelOffer call replaces it before the earlier popup is confirmed.
        /// </summary>
        int _offerId;

        public BaseTradeManager(TradeService service, IMessageBus bus, TradePaymentService paymentService, IPaymentManager payment)
            : base(bus)
        {
            _service = service;
            _paymentService = paymentService;
            _payment = payment;
        }

        protected abstract Type GetTradeNotificationType();
        protected abstract void AppendTradeSlotInfos(JToken data, VOTradeSlot<TTradable> slot);
        protected abstract void RestoreTradeOffer(JToken data);
        protected abstract void AppendTradeOfferInfos(JToken data, VOTradeOffer<TTradable> offer);

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Low;
            }
        }

        /// <summary>
        /// Each handler hooked here is unhooked in DeInitializeSelf. The two bus subscriptions are
        /// registered through AddSubscribtionForCleanup instead.
        /// </summary>
        protected override void InitializeSelf()
        {
            _service.getTradeSlots.OnComplete += getTradeSlotsOnComplete;
            _service.cancelOffer.OnComplete += cancelOffer_OnComplete;
            _service.getOffers.OnComplete += getOffers_OnComplete;
            _service.getInsertPrice.OnComplete += getInsertPrice_OnComplete;
            _service.declineOffer.OnComplete += declineOffer_OnComplete;

            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<AcceptTradeOfferResponse>>(OnTradeOfferAccepted));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<InsertTradeOfferResponse>>(OnOfferInserted));
        }

        protected override void DeInitializeSelf()
        {
            _service.getTradeSlots.OnComplete -= getTradeSlotsOnComplete;
            _service.cancelOffer.OnComplete -= cancelOffer_OnComplete;
            _service.getOffers.OnComplete -= getOffers_OnComplete;
            _service.getInsertPrice.OnComplete -= getInsertPrice_OnComplete;
            _service.declineOffer.OnComplete -= declineOffer_OnComplete;
        }


        /// <summary>
        /// Null until the first getTradeSlots response arrives.
        /// </summary>
        public IEnumerable<VOTradeSlot<TTradable>> TradeSlots
        {
            get { return _tradeSlots; }
        }

        /// <summary>
        /// Null until the first getOffers response arrives.
        /// </summary>
        public IEnumerable<VOTradeOffer<TTradable>> Offers
        {
            get { return _offers; }
        }



        public void RefreshTradeSlots()
        {
            _service.GetTradeSlots();
        }

        public void RefreshOffers(List<int> ownCards, List<int> requestedCards, bool groupMode, bool onlyFriends)
        {
            _service.GetOffers(groupMode, onlyFriends, true, requestedCards, ownCards);
        }

        public void Trade(TTradable offer, TTradable request, IPrice insertPrice, string slotType, bool randomTrade, Friends.IFriend friend)
        {
            var tradeRequest = new InsertTradeOfferRequest<TTradable>(insertPrice, offer, request, slotType, randomTrade, friend, _paymentService, GetTradeNotificationType());
            _payment.ExecuteRequest(tradeRequest);
        }

        /// <summary>
        /// An offer with Amount above 1, or with Id 0, is not accepted directly. A new offer with
        /// the same offer and request sides is placed instead, with no random trade and no friend.
        /// For example, Amount 3 takes the insert path, while Amount 1 with Id 42 is accepted.
        /// </summary>
        public void AcceptOffer(VOTradeOffer<TTradable> offer, IPrice insertPrice, string slotType)
        {
            if (offer.Amount > 1 || offer.Id == 0)
            {
                var tradeRequest = new InsertTradeOfferRequest<TTradable>(insertPrice, offer.Offer, offer.Request, slotType, false, null, _paymentService, GetTradeNotificationType());
                _payment.ExecuteRequest(tradeRequest);
            }
            else
            {
                var tradeRequest = new AcceptTradeOfferRequest<TTradable>(offer, insertPrice, slotType, _paymentService, GetTradeNotificationType());
                _payment.ExecuteRequest(tradeRequest);
            }

        }

        /// <summary>
        /// Nothing is sent to the server here. The popup's single "yes" button calls
        /// OnDeclineConfirmed, which uses the stored _offerId.
        /// </summary>
        public void DeclineOffer(VOTradeOffer<TTradable> offer)
        {
            _offerId = offer.Id;
            var notification = new NotificationConfig(typeof(StandardNotification),
                new[] 
                {
                    new NotificationButton("   "+Loca.Get("alert_button_yes")+"   ",OnDeclineConfirmed,true, null, string.Empty),
                },
                new StandardNotificationData()
                {
                    Title = Loca.Get("trade_decline_offer_confirm_headline"),
                    Content = Loca.Get("trade_decline_offer_confirm"),
                    Icon = "error"
                });

            _bus.Publish(new ShowPopupMessage(this, notification));
        }

        void OnDeclineConfirmed(INotification notification)
        {
            // Sends whatever id is stored at confirm time, which is the offer of the latest
            // DeclineOffer or CancelOffer call.
            _service.DeclineOffer(_offerId);
        }

        public void GetInsertPrice()
        {
            _service.GetInserPrice();
        }

        /// <summary>
        /// Same confirmation flow as DeclineOffer, with a different headline; the confirm button
        /// calls onCancelConfirmed.
        /// </summary>
        public void CancelOffer(int offerId)
        {
            _offerId = offerId;
            var notification = new NotificationConfig(typeof(StandardNotification),
                new[] 
                {
                    new NotificationButton("   "+Loca.Get("alert_button_yes")+"   ",onCancelConfirmed,true, null, string.Empty),
                },
                new StandardNotificationData()
                {
                    Title = Loca.Get("tt_trade_abort"),
                    Content = Loca.Get("trade_decline_offer_confirm"),
                    Icon = "error"
                });

            _bus.Publish(new ShowPopupMessage(this, notification));
        }

        void onCancelConfirmed(INotification notification)
        {
            _service.CancelOffer(_offerId);
        }

        /// <summary>
        /// Replaces the whole slot list on every response and publishes a single change message
        /// once all slots are built.
        /// </summary>
        private void getTradeSlotsOnComplete(JToken response)
        {
            _tradeSlots = new List<VOTradeSlot<TTradable>>();
            foreach (JToken data in response)
            {
                var tradeSlot = RemoteServices.Converter.DeserializeObject<VOTradeSlot<TTradable>>(data.ToString(Newtonsoft.Json.Formatting.None));
                // The subclass hook runs before the offer id is set, so "trade_offer_id" from the
                // JSON wins over any Id the hook assigns.
                AppendTradeSlotInfos(data, tradeSlot);
                if (tradeSlot.Offer != null)
                {
                    tradeSlot.Offer.Id = data.Value<int>("trade_offer_id");
                }
                _tradeSlots.Add(tradeSlot);
            }
            _bus.Publish(new TradeSlotsChangedMessage(this));
        }

        void cancelOffer_OnComplete(JToken response)
        {
            // The card is restored and the cancel announced only when the response has success
            // true; otherwise nothing is published.
            if (response.Value<bool>("success"))
            {
                RestoreTradeOffer(response.Value<JToken>("regained_card"));
                _bus.Publish(new TradeOfferCanceledMessage(this));
            }
        }

        void getOffers_OnComplete(JToken data)
        {
            // Like the slot handler, this discards the previous offers and rebuilds them from this
            // response alone.
            _offers = new List<VOTradeOffer<TTradable>>();
            foreach (JToken offerToken in data)
            {
                var offer = RemoteServices.Converter.DeserializeObject<VOTradeOffer<TTradable>>(offerToken.ToString(Formatting.None));
                AppendTradeOfferInfos(offerToken, offer);
                _offers.Add(offer);
            }
            _bus.Publish(new TradeOffersChangedMessage(this));
        }
        void getInsertPrice_OnComplete(GetInserPriceResponse response)
        {
            _bus.Publish(new InsertPriceReceivedMessage(this, response.Identifier, response.Price));
        }


        /// <summary>
        /// Runs on payment success for an accepted offer and only relays a bus message. Subclasses
        /// can override it to add their own handling.
        /// </summary>
        protected virtual void OnTradeOfferAccepted(PaymentSuccessMessage<AcceptTradeOfferResponse> message)
        {
            _bus.Publish(new TradeOfferAcceptedMessage(this));
        }
        protected virtual void OnOfferInserted(PaymentSuccessMessage<InsertTradeOfferResponse> message)
        {
            _bus.Publish(new TradeOfferInserted(this));
        }

        void declineOffer_OnComplete(JToken response)
        {
            _bus.Publish(new TradeOfferDeclinedMessage(this));
        }


    }
}
