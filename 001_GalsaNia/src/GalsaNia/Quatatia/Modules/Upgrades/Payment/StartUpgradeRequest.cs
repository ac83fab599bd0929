/*
 * Buys the start of a building upgrade from a template, using the template's price. After
 * validation a confirmation popup appears; warehouses also show the storage gained. The purchase
 * checks the balance and calls the payment service's StartUpgrade. On success the returned upgrade
 * goes to the upgrade manager, and an upgrade of zero duration is finished at once.
 */
using System;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.Modules.Upgrades.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Upgrades.Payment
{
    public class StartUpgradeRequest : BasePaymentRequest<UpgradePaymentService, StartUpgradeResponse>
    {
        private BuildingDataProvider _building;
        private VOUpgradeTemplate _template;
        private IUpgradeManager _upgrades;

        public StartUpgradeRequest(BuildingDataProvider building, VOUpgradeTemplate template, UpgradePaymentService paymentService) : base(template.Price, 1, paymentService)
        {
            _building = building;
            _template = template;
            _upgrades = ServiceLocator.Instance.GetService<IUpgradeManager>();
            _skipValidateStep = true;
        }
        private string _icon;

        protected override void OnValidatePriceSuccess()
        {
            string info = string.Empty;
            // For warehouses the text gains two line breaks and a bold amount; an Upgrade_Amount
            // of 50 appends "<b>+ 50</b> " followed by the localized storage text.
            if (_building.BuildingType == BuildingType.WAREHOUSE)
            {
                info = Environment.NewLine + Environment.NewLine + "<b>+ " + _template.Upgrade_Amount+ "</b> " + Loca.Get("warehouse_built_storage_disabled");
            }
            ShowConfirmationPopup(Loca.Get("purchase_upgrade_building_title"), Loca.Get("purchase_upgrade_building_content") + info, _icon);
        }

        protected override void PerformPurchase()
        {
            // OnFail runs before the exception is thrown, so callers get the failure callback and
            // the exception.
            if (UserLevel == null || Balance==null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }
            if (Balance.Balance.IsSufficient(_selectedPrice))
            {
                Service.StartUpgrade(_building.Id, _template.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);

            }
            else
            {
                // The default currency fails with Balance; any other currency fails with
                // BalancePremium.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
        }
        protected override void OnPerformPurchaseSuccess(StartUpgradeResponse response)
        {
            base.OnPerformPurchaseSuccess(response);
            // The server's upgrade is handed to the manager, and the VOUpgrade it returns is the
            // one used below.
            VOUpgrade upgradeData = _upgrades.UpgradeChanged(response.data);
            // A template duration of 0 seconds finishes the upgrade at once; the cast throws
            // InvalidCastException if the registered manager is not an UpgradeManager.
            if (_template.Upgrade_Duration.TotalSeconds == 0)
            {
                ((UpgradeManager)_upgrades).AssumeUpgradeFinished(_building, upgradeData);
            }
        }
    }
}
