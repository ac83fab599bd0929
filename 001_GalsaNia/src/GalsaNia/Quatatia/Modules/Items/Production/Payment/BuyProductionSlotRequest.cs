/*
 * Payment request that unlocks a locked production slot, priced from the slot's own Price. It
 * shows a confirmation popup, checks the providers and the balance, then calls BuyProductionSlot
 * with the slot id. On success the slot is marked unlocked before the base success handling runs.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment
{
    public class BuyProductionSlotRequest : BasePaymentRequest<ProductionPaymentService, BuyProductionSlotResponse>
    {
        /// <summary>
        /// Not read in this class.
        /// </summary>
        public const string BUY_OPTION = "finish_production_fee";

        string _icon;
        IProductionSlot _slot;

        /// <summary>
        /// slot must not be null, because its Price is read for the base constructor before the
        /// body runs.
        /// </summary>
        public BuyProductionSlotRequest(IProductionSlot slot, ProductionPaymentService paymentService, string icon) : base(slot.Price, 1, paymentService)
        {
            _icon = icon;
            _slot = slot;

            _skipValidateStep = true;
        }

        public IProductionSlot Slot
        {
            get { return _slot; }
        }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_production_slot_title"), Loca.Get("purchase_production_slot_text"), _icon);
        }

        protected override void PerformPurchase()
        {
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // Insufficient balance ends the request without a server call; Default currency
                // maps to Balance, other currencies to BalancePremium.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
            else
            {
                Service.BuyProductionSlot(_slot.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }

        protected override void OnPerformPurchaseSuccess(BuyProductionSlotResponse response)
        {
            _slot.Locked = false;

            base.OnPerformPurchaseSuccess(response);
        }
    }
}
