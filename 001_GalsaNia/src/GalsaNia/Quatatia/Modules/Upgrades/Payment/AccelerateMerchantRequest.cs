/*
 * A paid request that shortens a merchant slot's cooldown. The constructor stores the slot, looks
 * up the concrete task manager and sets the flag that skips the validation step. PerformPurchase
 * checks that the providers are present and the balance covers the chosen price, then asks the
 * payment service to accelerate the slot by its id. On success the base handling runs first and
 * the manager then receives the response.
 */
using Galsania.Quatatia.Modules.Merchant;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using Galsania.Quatatia.Modules.Merchant.DataTransfer;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Upgrades.Payment
{
    public class AccelerateMerchantRequest : BasePaymentRequest<MerchantPaymentService, AccelerateMerchantResponse>
    {
        private MerchantTaskManager _merchantManager;
        private string _icon;
        private VOMerchantTaskSlot _slot;

        public AccelerateMerchantRequest(VOMerchantTaskSlot slot, IPrice price, MerchantPaymentService paymentService)
            : base(price, 1, paymentService)
        {
            _slot = slot;
            _merchantManager = ServiceLocator.Instance.GetService<IMerchantTaskManager>() as MerchantTaskManager;
            _skipValidateStep = true;
        }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Services.Loca.Get("purchase_accelerate_merchant_cooldown_title"), Services.Loca.Get("purchase_accelerate_merchant_cooldown_content"), _icon);
        }

        protected override void PerformPurchase()
        {
            // Missing providers are reported as Invalid through OnFail, and then an exception is
            // thrown, so the service call is never made.
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new System.Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // The failure kind depends on the currency: the default currency reports Balance
                // and any other currency reports BalancePremium.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return;
            }

            // Only the slot id goes to the server, and the result and fault come back through the
            // base class callbacks.
            Service.AccelerateMerchant(_slot.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        protected override void OnPerformPurchaseSuccess(AccelerateMerchantResponse response)
        {
            base.OnPerformPurchaseSuccess(response);
            _merchantManager.HandleAccelerationResponse(response);
        }
    }
}
