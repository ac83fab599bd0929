/*
 * Pays for finishing a building: a confirmation popup follows the price step, PerformPurchase
 * checks providers and balance, and ParkPaymentService finishes the building. On success the
 * building data is updated, its construction and building simulations are refreshed, and a
 * GameEntityFinishedMessage is published with the building's card.
 */
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.Requests;
using Assets.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using System;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class FinishBuildingRequest : BasePaymentRequest<ParkPaymentService, FinishBuildingResponse>
    {
        private ICardManager _cards;

        public FinishBuildingRequest(BuildingDataProvider building, IPrice price, ParkPaymentService paymentService )
            : base(price, 1, paymentService)
        {
            Building = building;
            _cards = ServiceLocator.Instance.GetService<ICardManager>();
            _skipValidateStep = true;
        }

        public BuildingDataProvider Building { get; private set; }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_finish_building_title"), Loca.Get("purchase_finish_building_content"), "icon_checkmark");            
        }

        protected override void PerformPurchase()
        {
            // Missing providers report Invalid and then throw.
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // Premium shortfalls report BalancePremium, all others Balance; the purchase stops
                // without a server call.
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

            Service.FinishBuilding(Building.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
        
        protected override void OnPerformPurchaseSuccess(FinishBuildingResponse response)
        {
            base.OnPerformPurchaseSuccess(response);

            // The data update comes first so both simulation updates run on the state the server
            // returned.
            Building.UpdateData(response.Data);
            Building.Owner.GetModule<ConstructionModule>().UpdateSimulation();
            Building.UpdateSimulation();
            // The card for the message is looked up by the building's card id.
            Bus.Publish(new GameEntityFinishedMessage(this, Building.Owner, _cards.GetCard(Building.CardId)));
        }
    }
}
