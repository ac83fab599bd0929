/*
 * Buys bonus fodder for a running breeding through the breeding payment service, with the price
 * validation step skipped. The confirmation popup shows price and currency. PerformPurchase checks
 * the providers and the balance before calling BuyFodder with the breeding's id. Success marks the
 * breeding with BonusFodder.
 */
using System;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    public class BuyBreedingFodderRequest : BasePaymentRequest<BreedingPaymentService, BuyBreedingFodderResponse>
	{
        public VOBreedingProcess Breeding { get; private set; }

        public BuyBreedingFodderRequest(VOBreedingProcess breeding, IPrice fodderPrice, BreedingPaymentService paymentService) : base(fodderPrice, 1, paymentService)
		{
			this.Breeding = breeding;
            
            _skipValidateStep = true;
        }

		protected override void OnValidatePriceSuccess()
		{
			ShowConfirmationPopup(Loca.Get("general_purchase_title"),
								  Loca.Get("breeding_buy_fodder",
									  "price", _selectedPrice.Price.ToString(),
									  "currency", _selectedPrice.Currency.ToString()),
								  "icon_breeding_feed");
		}

		protected override void PerformPurchase()
		{
			// Missing providers are first reported as Invalid through OnFail, and then an
			// exception is thrown, so both paths fire.
			if (UserLevel == null || Balance == null)
			{
				OnFail(PaymentFailure.Invalid);
				throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				// Insufficient funds report Balance for the default currency and BalancePremium
				// for any other currency, and stop before the server call.
				OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
				return;
			}

            Service.BuyFodder(Breeding.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

        protected override void OnPerformPurchaseSuccess(BuyBreedingFodderResponse response)
		{
			base.OnPerformPurchaseSuccess(response);

			// Set only after the base success handling has run.
			Breeding.BonusFodder = true;
		}

    }

}
