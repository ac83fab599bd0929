/*
 * Pays for finishing an animal: after the price step it shows a confirmation popup, then
 * PerformPurchase checks the user level and balance providers and the balance before asking
 * ParkPaymentService to finish the animal. On success the server's data is written back into the
 * animal's provider, after the base success handling.
 */
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park.EntityModules;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Payment.Requests;
using Assets.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class FinishAnimalRequest : BasePaymentRequest<ParkPaymentService, FinishAnimalResponse>
    {
        private ICardManager _cards;

        public FinishAnimalRequest(AnimalDataProvider animal, IPrice price, ParkPaymentService paymentService) : base(price, 1, paymentService)
        {
            Animal = animal;
            _cards = ServiceLocator.Instance.GetService<ICardManager>();
            _skipValidateStep = true;
        }

        public AnimalDataProvider Animal { get; private set; }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_finish_animal_title"), Loca.Get("purchase_finish_animal_content"), "icon_superfood");
        }

        protected override void PerformPurchase()
        {
            // Missing providers report Invalid through OnFail and then also throw.
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // A premium shortfall reports BalancePremium and every other currency reports
                // Balance; no server call is made.
                if (_selectedPrice.Currency == Currency.Premium)
                {
                    OnFail(PaymentFailure.BalancePremium);
                }
                else
                {
                    OnFail(PaymentFailure.Balance);
                }
                return;
            }

            // The service answers through the base class's result and fault handlers.
            Service.FinishAnimal(Animal.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        protected override void OnPerformPurchaseSuccess(FinishAnimalResponse response)
        {
            base.OnPerformPurchaseSuccess(response);

            // Base handling runs first, then the response data is applied.
            Animal.UpdateData(response.Data);
        }
    }
}
