/*
 * Buys the immediate finish of a building's running upgrade. After price validation the user sees
 * a confirmation popup. The purchase checks the balance against the selected price and calls the
 * payment service's FinishUpgrade, with the base class's result and fault callbacks. On success
 * the granted XP goes to the user level provider, and the returned stage is reported to the
 * upgrade manager as finished.
 */
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades.Payment
{
    public class BuyFinishUpgradeRequest : BasePaymentRequest<UpgradePaymentService,BuyFinishUpgradeResponse>
    {
        private UpgradeManager _upgrades;
        private IUserLevelProvider _userlevel;
        private BuildingDataProvider _building;
        private VOUpgrade _upgrade;
        
        public BuyFinishUpgradeRequest(BuildingDataProvider building, VOUpgrade upgrade, IPrice price, UpgradePaymentService paymentService) : base(price, 1, paymentService)
        {
            _building = building;
            _upgrade = upgrade;
            // as yields null when the registered IUpgradeManager is not an UpgradeManager.
            _upgrades = ServiceLocator.Instance.GetService<IUpgradeManager>() as UpgradeManager;
            _userlevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();
            _skipValidateStep = true;
        }
        private string _icon;

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_upgrade_building_title"), Loca.Get("finish_upgrade_building_content"), _icon);
        }

        protected override void PerformPurchase()
        {
            // OnFail runs before the exception is thrown, so the caller gets the Invalid failure
            // callback and the exception.
            if (UserLevel == null || Balance==null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }
            if (Balance.Balance.IsSufficient(_selectedPrice))
            {
                Service.FinishUpgrade(_building.Id, _upgrade.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
            else
            {
                // A short balance fails with Balance for the default currency and with
                // BalancePremium for any other currency.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
        }


        protected override void OnPerformPurchaseSuccess(BuyFinishUpgradeResponse response)
        {
            // Base success handling runs first; then XP is granted and the stage from the response
            // is finished for this building.
            base.OnPerformPurchaseSuccess(response);
            _userlevel.GrantedXp(response.Data.GrantedXp);
            _upgrades.FinishUpgradeStage(_building.Id, response.Data.Stage);
            
        }
    }
}
