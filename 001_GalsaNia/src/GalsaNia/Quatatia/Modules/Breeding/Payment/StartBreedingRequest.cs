/*
 * Pays to start a breeding between a male and a female animal through the breeding payment
 * service, with the price validation step skipped. The confirmation popup names the male's animal
 * type and shows the localized currency and the price. PerformPurchase checks the providers and
 * the balance, then sends the male id before the female id. Success runs only the base handling.
 */
using System;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
	public class StartBreedingRequest : BasePaymentRequest<BreedingPaymentService, StartBreedingResponse>
	{
		private AnimalDataProvider _maleAnimalData;
		private AnimalDataProvider _femaleAnimalData;
		public StartBreedingRequest(AnimalDataProvider maleAnimalData, AnimalDataProvider femaleAnimalData, IPrice breedPrice, BreedingPaymentService paymentService) : base(breedPrice, 1, paymentService)
		{
			_maleAnimalData = maleAnimalData;
			_femaleAnimalData = femaleAnimalData;	

			_skipValidateStep = true;
			
		}

	    protected override void OnValidatePriceSuccess()
		{
			ShowConfirmationPopup(Loca.Get("general_purchase_title"),
			                      Loca.Get("breeding_purchase_start",
                                    "animal", Loca.Get(_maleAnimalData.Template.game_object_type + "_name"),
			                          "currency", Loca.Get(_selectedPrice.GetCurrencyLocaKey()),
			                          "price", _selectedPrice.Price.ToString()),
								"breed_icon");
		}


		protected override void PerformPurchase()
		{
			// Missing providers report Invalid and then throw. Insufficient funds report Balance
			// for the default currency, or BalancePremium otherwise, and return without calling
			// the server.
			if (UserLevel == null || Balance == null)
			{
				OnFail(PaymentFailure.Invalid);
				throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}
			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
				return;
			}
			Service.Breed(_maleAnimalData.Data.id, _femaleAnimalData.Data.id, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess(StartBreedingResponse response)
		{
			base.OnPerformPurchaseSuccess(response);
			
		}
	}

}
