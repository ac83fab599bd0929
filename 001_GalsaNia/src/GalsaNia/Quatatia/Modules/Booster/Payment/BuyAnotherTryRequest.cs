/*
 * Purchase flow for one extra reveal in an open booster, built on the shared payment request base
 * with the reveal price and a count of one. It skips the base validate step and shows a
 * confirmation popup with the localized price and currency. It then checks the balance before
 * calling BoosterPaymentService. SlotId is public so that the success handler in BoosterManager
 * can reveal the slot the player picked.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
    public class BuyAnotherTryRequest : BasePaymentRequest<BoosterPaymentService, BuyAnotherTryResponse>
    {
        // VARIABLES
        int _boosterId;

        // CONSTRUCTORS
        public BuyAnotherTryRequest(int boosterId, IPrice revealPrice, int slotId, BoosterPaymentService paymentService) : base(revealPrice, 1, paymentService)
        {
            _boosterId = boosterId;
            SlotId = slotId;

            _skipValidateStep = true;
        }

        public int SlotId { get; private set; }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(
                Loca.Get("purchase_booster_try_title"),
                Loca.Get("purchase_booster_try_content", "price", _selectedPrice.Price + string.Empty, "currency", Loca.Get(_selectedPrice.GetCurrencyLocaKey())), 
                string.Empty);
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
                // An insufficient balance reports Balance for the default currency and
                // BalancePremium for any other, and no server call is made.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                
            }
            else
            {
                Service.BuyAnotherTry(_boosterId, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }
    }
}
