/*
 * Paid upgrade of an enclosure object through the general payment service, with the price
 * validation step skipped. The confirmation popup shows price, currency and two per-stage bonuses
 * read from game constants. After checking providers and balance, it asks the server to upgrade
 * the object by its id. On success it applies the returned animal data to matching animal
 * entities, then refreshes the object's own data.
 */
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    public class BuyUpgradeEnclosureObjectRequest : BasePaymentRequest<PaymentService, UpgradeEnclosureObjectResponse>
    {
        public EnclosureObjectDataProvider EnclosureObjectData { 	get; private set; }

        IGameConstants _gameConstants;
        IEntityManager _entityManager;

        public BuyUpgradeEnclosureObjectRequest(EnclosureObjectDataProvider enclosureObjectData, IPrice upgradePrice, PaymentService paymentService)
            : base(upgradePrice, 1, paymentService)
        {
            EnclosureObjectData = enclosureObjectData;

            _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
            // Entities come from the Own instance's entity manager, so only animals loaded there
            // can be matched on success.
            _entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager;

            _skipValidateStep = true;

        }

		protected override void OnValidatePriceSuccess()
		{
			ShowConfirmationPopup(Loca.Get("purchase_upgrade_enclosure_object_title"),
			                      Loca.Get ("purchase_upgrade_enclosure_object_content", "cooldownBonus", _gameConstants.GetNumber("breeding_enclosure_object_cooldown_bonus_per_stage").ToString(),
			                          "price", _selectedPrice.Price.ToString(),
			                          "currency", _selectedPrice.Currency.ToString(),
			                          "breedingBonus", _gameConstants.GetNumber("breeding_enclosure_object_bonus_per_stage").ToString()),
				"icon_upgrade");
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
				OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
				return;
			}

            Service.UpgradeEnclosureObject(EnclosureObjectData.Data.id, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

        protected override void OnPerformPurchaseSuccess(UpgradeEnclosureObjectResponse response)
        {
            base.OnPerformPurchaseSuccess(response);

            // When Objects is null, only the object data is refreshed. Otherwise the animal
            // entities are fetched once, and each returned entry is matched by an id parsed with
            // int.Parse. Entries with no matching entity are skipped, and a non-numeric id makes
            // int.Parse throw.
            if(response.Data.Objects != null)
            {
                var animals = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);

                foreach(JToken animal in response.Data.Objects["animals"])
                {
                    var animalGameEntity = animals.FirstOrDefault(each => each.GetModule<AnimalDataProvider>().Data.id == int.Parse((string)animal["id"]));

                    if(animalGameEntity != null)
                    {
                        animalGameEntity.GetModule<AnimalDataProvider>().UpdateData(animal);
                    }

                }
            }

            // Runs after the animal updates, whether or not any animals came back.
            EnclosureObjectData.UpdateData(response.Data.Data);

		}

    }

}
