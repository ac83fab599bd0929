/*
 * Payment request that pays to finish a running production slot at once. The slot's WaitForServer
 * flag is set just before the service call and cleared on both success and fault, so it marks the
 * time a request is outstanding. Success also sets the completion time to zero before the base
 * handling runs.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment
{
    public class BuyFinishProductionRequest : BasePaymentRequest<ProductionPaymentService, BuyFinishProductionResponse>
    {
        /// <summary>
        /// Constant string exposed for callers; this class does not use it.
        /// </summary>
        public const string BUY_OPTION = "finish_production_fee";

        string _icon;
        IProductionSlot _slot;

        public BuyFinishProductionRequest(IPrice price, IProductionSlot slot, ProductionPaymentService paymentService, string icon) : base(price, 1, paymentService)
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
            ShowConfirmationPopup(Loca.Get("purchase_finish_production_title"), Loca.Get("purchase_finish_production_content"), _icon);
        }

        protected override void PerformPurchase()
        {
            // With a provider missing, OnFail runs and then an exception is thrown, so the service
            // is never called.
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // Default currency gives Balance and any other currency BalancePremium;
                // WaitForServer stays unchanged on this path.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
            else
            {
                Slot.WaitForServer = true;
                Service.FinishProduction(_slot.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }

        protected override void OnPerformPurchaseSuccess(BuyFinishProductionResponse response)
        {
            Slot.WaitForServer = false;
            // DeltaTime(0) marks the production as complete right away.
            _slot.CompletionTime = new DeltaTime(0);

            base.OnPerformPurchaseSuccess(response);
        }

        protected override void OnPerformPurchaseFault(Core.WebServices.WebError error)
        {
            Slot.WaitForServer = false;

            base.OnPerformPurchaseFault(error);
        }
    }
}
