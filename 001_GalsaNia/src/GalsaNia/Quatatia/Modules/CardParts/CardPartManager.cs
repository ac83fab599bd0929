/*
 * Keeps the client's list of part cards (cards of type Part, which carry CardPartInfo) along with
 * the user's owned counts, and runs redeeming and completing them. The constructor makes the card
 * manager parse part info. InitializeSelf hooks the CardPartService events and then feeds the
 * cached start-data reply straight through getCardParts_OnComplete, which builds AllCardParts once
 * and refreshes counts on every later fetch. Redeeming goes popup, confirm, service call, reply
 * handler, while completing prices the missing parts and hands a CompleteCardPartsRequest to the
 * payment manager. Results and waiting-state changes go out over the message bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.CardParts.DataTransfer;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using JetBrains.Annotations;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.Modules.StartData;

namespace GalsaNia.Quatatia.Modules.CardParts
{
    public class CardPartManager : InitializableService, ICardPartManager
    {
        public CardPartManager(CardPartService service,
            ICardManager cardManager, CardPartPaymentService paymentService,
            IPaymentManager payment, IMessageBus bus, StartDataManager startDataManager)
            : base(bus)
        {
            _startDataManager = startDataManager;
            _service = service;
            _cardManager = cardManager;
            _paymentService = paymentService;
            _paymentManager = payment;
            // Registered before initialization so that each card of type Part that the card
            // manager loads gets CardPartInfo parsed from its data, and other types get null;
            // getCardParts_OnComplete later picks out parts by that info.
            _cardManager.RegisterCardInfoHandler((data, card) =>
            {
                if (card.type == CardType.Part)
                {
                    return CardPartInfo.FromJToken(data);
                }
                return null;
            });
        }

        /// <summary>
        /// Null until the first fetch reply is handled, and null again after DeInitializeSelf.
        /// </summary>
        public List<ICard> AllCardParts { get; private set; }

        protected override void InitializeSelf()
        {
            _service.getCardParts.OnComplete += getCardParts_OnComplete;
            _service.getCardParts.OnError += onError;

            _service.redeemParts.OnComplete += redeemParts_OnComplete;
            _service.redeemParts.OnError += onError;

            // The start-data reply is handled synchronously here, so the list, the counts and
            // IsInitializedSelf are set without waiting for a new request.
            getCardParts_OnComplete(_startDataManager.CachedResponse.Trade_getCardParts);
        }

        protected override void DeInitializeSelf()
        {
            _service.getCardParts.OnComplete -= getCardParts_OnComplete;
            _service.getCardParts.OnError -= onError;

            _service.redeemParts.OnComplete -= redeemParts_OnComplete;
            _service.redeemParts.OnError -= onError;

            // Clearing the list makes the next initialization rebuild it from the card manager's
            // cards.
            AllCardParts = null;
        }
        public override int PriorityNum
        {
            get
            {
                return 1;
            }
        }

        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                // The card manager must initialize first because building and linking the part
                // list reads its cards.
                return new IInitializable[] { _cardManager};
            }
        }

        public void RetrieveCardParts()
        {
            // Only queues the request; the result comes back through getCardParts_OnComplete or
            // onError.
            _service.GetCardParts();
        }

        /// <summary>
        /// Filters apply in this order: in trade, owned (Count above zero), rarity unless None,
        /// text, then type. The text and type steps look at the card each part redeems into, so
        /// parts without a redeemCardId are dropped in those steps.
        /// </summary>
        public IEnumerable<ICard> FilterCards(CardRarity rarity, List<CardType> typeFilter, bool ownedCardsOnly = true, string textFilter = "", bool onlyInTrade = false)
        {
            // first get all cards
            var searchCards = AllCardParts as IEnumerable<ICard>;
            if (onlyInTrade)
            {
                searchCards = searchCards.Where(each => each.in_trade);
            }
            if (ownedCardsOnly)
            {
                searchCards = searchCards.Where(each => each.Count > 0);
            }
            // then filter by attribute, if any
            if ((CardRarity.None != rarity))
            {
                searchCards = searchCards.Where(each => each.rarity == rarity);
            }
            // then filter by text, if any
            if (!string.IsNullOrEmpty(textFilter))
            {
                var tempList = new List<ICard>();
                foreach (var each in searchCards)
                {
                    if (each.redeemCardId == null)
                    {
                        continue;
                    }
                    var translation = _cardManager.GetCard(each.redeemCardId.Value).Translation;
                    // Case-insensitive substring match against a trimmed filter: "  Fire " becomes
                    // "fire" and matches a redeem card translated "Fireball".
                    if (translation.ToLower().Contains(textFilter.ToLower().Trim()))
                    {
                        tempList.Add(each);
                    }
                }
                searchCards = tempList;
            }
            // A null type list skips type filtering; an empty list returns no cards whenever there
            // were cards to filter.
            if (typeFilter == null) return searchCards;
            var foundCards = new List<ICard>();
            if (searchCards.Any())
            {
                // then filter by type, if any
                foreach (var cardType in typeFilter)
                {
                    // Results come out grouped in typeFilter order rather than in the original
                    // card order.
                    foreach (var card in searchCards)
                    {
                        if (card.redeemCardId == null)
                        {
                            continue;
                        }
                        var cardInfo = _cardManager.GetCard(card.redeemCardId.Value);
                        if (cardInfo.type == cardType)
                        {
                            foundCards.Add(card);
                        }
                    }
                }
                searchCards = foundCards;
            }
            // and return our cards
            return searchCards;
        }

        /// <summary>
        /// Looks the card up in the card manager rather than in AllCardParts, and only opens the
        /// confirmation popup, whose text shows the required part count; nothing is sent until the
        /// yes button fires OnRedeemConfirmed.
        /// </summary>
        public void RedeemCard(int cardId)
        {
            var card = _cardManager.GetCard(cardId);
            var cardPartInfo = card.GetCardInfo<CardPartInfo>();
            var notificationConfig = new NotificationConfig(
                typeof(StandardNotification),
                new[]
                {
                    new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ",
                        OnRedeemConfirmed, true),
                },
                new RedeemCardNotificationData
                {
                    OnClose = OnRedeemCanceled,
                    Title = Loca.Get("trade_popup_redeem_parts_headline"),
                    Content = Loca.Get("trade_popup_redeem_parts_text", "amount", cardPartInfo.parts.ToString()),
                    Card = cardPartInfo.RedeemCard,
                    PartCard = card
                }
                );
            _bus.Publish(new ShowPopupMessage(this, notificationConfig));
        }

        private void OnRedeemConfirmed(INotification notification)
        {
            if (((RedeemCardNotificationData)notification.GetData()).PartCard != null)
            {
                // The waiting indicator tagged REDEEM is shown before the call;
                // redeemParts_OnComplete or onError hides it again.
                _bus.Publish(new ToggleWaitingForResponseMessage(this, true, ToggleWaitingForResponseMessage.REDEEM));
                _service.RedeemParts(((RedeemCardNotificationData)notification.GetData()).PartCard.Id);
            }
        }
        /// <summary>
        /// Closing the popup without confirming does nothing further.
        /// </summary>
        private void OnRedeemCanceled(INotification notification)
        {

        }

        public void CompleteCard(ICard card)
        {
            var cardPartInfo = card.GetCardInfo<CardPartInfo>();
            var conversionElem = ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("benefit_factor");
            // The price covers only the missing parts: normalized price times (parts minus Count),
            // divided by the benefit_factor constant and rounded up, in Premium. For example,
            // price 10, parts 5, Count 2 and factor 4 give 10*3/4 = 7.5, which becomes 8.
            var price = new VOPrice(0, UnityEngine.Mathf.CeilToInt((float)card.Price.Normalized*(cardPartInfo.parts - card.Count)/conversionElem), Currency.Premium);
            var request = new CompleteCardPartsRequest(card, price, _paymentService);
            _paymentManager.ExecuteRequest(request);
        }

        public ICard GetCard(int cardId)
        {
            // Linear search that returns null when no part has this id.
            var card = AllCardParts.Find(c => c.Id == cardId);
            return card;
        }

        public IEnumerable<ICard> GetUserCardParts()
        {
            return AllCardParts.Where(each => each.Count > 0);
        }

        /// <summary>
        /// Shared by both service calls. It still marks the module initialized, so a failed fetch
        /// does not leave initialization pending, then reports a failed purchase and hides the
        /// waiting indicator.
        /// </summary>
        private void onError(WebError error)
        {
            Logger.Log(error);
            IsInitializedSelf = true;
            _bus.Publish(new CardPartPurchaseFailedMessage(this));
            _bus.Publish(new ToggleWaitingForResponseMessage(this, false));
        }

        private void getCardParts_OnComplete(GetCardPartsResponse response)
        {
            if (AllCardParts == null)
            {
                // Built only on the first reply; later replies update the same card objects, so
                // references held elsewhere see the new counts.
                AllCardParts = _cardManager.GetCards().Where(each => each.HasCardInfo<CardPartInfo>()).ToList();
            }

            foreach (var cardPartInfo in AllCardParts.Select(each => each.GetCardInfo<CardPartInfo>()))
            {
                // Links each part's info to the full card it redeems into; popups and views read
                // that card.
                cardPartInfo.RedeemCard = _cardManager.GetCard(cardPartInfo.redeem_card_id);
            }
            // Only parts listed in the reply get their user data updated; the others keep their
            // previous values.
            foreach (UserHasCardData card in response)
            {
                var infoCard = GetCard(card.id);
                infoCard.UpdateUserHasCardInfos(card);
            }
            IsInitializedSelf = true;
            _bus.Publish(new CardPartsRetrievedMessage(this));
        }

        private void redeemParts_OnComplete(RedeemPartsResponse response)
        {
            // On failure only the waiting indicator is hidden.
            if (response.Success)
            {
                // The newly granted card is added to the card manager before the part's count is
                // replaced with the server's value.
                _cardManager.AddCardFromServer(response.NewCard);
                var partCard = GetCard(response.PartCardId);
                // poor man's property... ;)
                partCard.GetType().GetProperty("Count").GetSetMethod().Invoke(partCard, new object[] { response.NewPartCount });

                // Listeners receive the same cached part card, now holding the new count.
                _bus.Publish(new CardRedeemedMessage(this, partCard));
            }
            _bus.Publish(new ToggleWaitingForResponseMessage(this, false));
        }

        #region Private vars
        private CardPartService _service;
        private ICardManager _cardManager;
        private CardPartPaymentService _paymentService;
        private IPaymentManager _paymentManager;
        private StartDataManager _startDataManager;
        #endregion
    }
}
