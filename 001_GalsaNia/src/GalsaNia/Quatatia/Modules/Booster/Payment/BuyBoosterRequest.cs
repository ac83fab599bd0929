/*
 * Buys one booster pack of a given quality through the payment flow. The constructor keeps the
 * quality and the popup icon. A successful price check leads to a localized confirmation popup.
 * The purchase step checks the providers and the balance before asking the booster service, and
 * the service's result and fault return through the base callbacks.
 */
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.WebServices;
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
    public class BuyBoosterRequest : BasePaymentRequest<BoosterPaymentService, BuyBoosterResponse>
    {
        private BoosterQuality _quality;
        private string _icon;

        public BuyBoosterRequest(VOBoosterPrice price, BoosterPaymentService paymentService, string icon)
            : base(price, 1, paymentService)
        {
            _quality = price.Quality;
            _icon = icon;

            // Inherited flag, set for every booster purchase; the base receives quantity 1.
            _skipValidateStep = true;
        }

        protected override void OnValidatePriceSuccess()
        {
            // The key is built from the quality's integer value, e.g. a value of 2 gives
            // booster_quality_2.
            var quality = Loca.Get("booster_quality_" + (int)_quality);

            ShowConfirmationPopup(Loca.Get("purchase_booster_title", new[] { "quality", quality }),
                Loca.Get("purchase_booster_content", new[] { "quality", quality }),
                _icon, new[] { new NotificationButton(Loca.Get("global_button_buy"), OnPopupConfirmation, true, null, string.Empty) });

        }

        protected override void PerformPurchase()
        {
            if (UserLevel == null || Balance == null) {
                OnFail(PaymentFailure.Invalid);
                // The failure is reported first, and the exception then still stops the caller.
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice)) {
                // Default currency maps to Balance; any other currency maps to BalancePremium.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return;
            }

            Service.BuyBooster((int)_quality, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
