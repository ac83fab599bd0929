/*
 * Payment request that buys the missing parts of a part card for the price CardPartManager
 * computed. After price validation it shows a confirmation popup with the card the parts redeem
 * into. PerformPurchase then checks the providers and the balance, shows the COMPLETE waiting
 * indicator and calls the service, whose result or fault comes back through the overrides below.
 * Both OnFail and OnPerformPurchaseFault publish CardPartPurchaseFailedMessage before the base
 * handling runs.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.CardParts.Payment
{
    public class CompleteCardPartsRequest : BasePaymentRequest<CardPartPaymentService, CompleteCardPartsResponse>
    {
        public CompleteCardPartsRequest(ICard card, IPrice completePrice, CardPartPaymentService paymentService)
            : base(completePrice, 1, paymentService)
        {
            Card = card;
            _skipValidateStep = true;
        }

        public ICard Card { get; set; }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_complete_card_parts_title"),
                    Loca.Get("purchase_complete_card_parts_content"), Card.GetCardInfo<CardPartInfo>().RedeemCard, OnPopupClosed);
        }

        protected override void PerformPurchase()
        {
            if (UserLevel == null || Balance == null)
            {
                // otherwise we do not know how much currency there actually is
                OnFail(PaymentFailure.Invalid);
                // OnFail runs first, so listeners get CardPartPurchaseFailedMessage before the
                // exception propagates.
                throw new System.Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // The price from CardPartManager.CompleteCard is always Premium, so that path
                // reports BalancePremium.
                if (_selectedPrice.Currency == Currency.Premium)
                    OnFail(PaymentFailure.BalancePremium);
                else
                    OnFail(PaymentFailure.Balance);
                return;
            }
            ServiceLocator.Instance.GetService<IMessageBus>()
                    .Publish(new ToggleWaitingForResponseMessage(this, true, ToggleWaitingForResponseMessage.COMPLETE));
            Service.CompleteCardParts(Card.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        protected override void OnPerformPurchaseSuccess(CompleteCardPartsResponse response)
        {
            base.OnPerformPurchaseSuccess(response);
            // The new count is read from the "new_count" key of Data. The card is then handed back
            // to the card manager and the waiting indicator is hidden.
            Card.Count = response.Data.Value<int>("new_count");

            ServiceLocator.Instance.GetService<ICardManager>().AddCardFromServer(Card);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ToggleWaitingForResponseMessage(this, false));
        }

        private void OnPopupClosed(GalsaNia.Quatatia.Modules.Notifications.INotification notification)
        {
        }

        protected override void OnFail(PaymentFailure paymentFailure, string detail = null)
        {
            // to make sure waiting view is closed in ANY Error case.
            // may be doublecalling, but better than never deactivating waiting screen
            // because should not happen anyway, we don not need to optimize this
            NotifyParts();
            base.OnFail(paymentFailure, detail);
        }

        protected override void OnPopupCancel(GalsaNia.Quatatia.Modules.Notifications.INotification notification)
        {
            base.OnPopupCancel(notification);
        }

        protected override void OnPerformPurchaseFault(GalsaNia.Core.WebServices.WebError error)
        {
            NotifyParts();
            base.OnPerformPurchaseFault(error);
        }

        private void NotifyParts()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new CardPartPurchaseFailedMessage(this));
        }
    }
}
