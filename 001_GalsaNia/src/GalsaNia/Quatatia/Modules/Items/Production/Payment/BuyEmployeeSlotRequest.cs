/*
 * Payment request that buys an employee slot for a building. After the confirmation popup,
 * PerformPurchase checks the user level and balance providers and the balance, then asks
 * ProductionPaymentService to buy the slot. On success the building is updated from the response
 * before the base success handling runs.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment
{
    public class BuyEmployeeSlotRequest : BasePaymentRequest<ProductionPaymentService, BuyEmployeeSlotResponse>
    {
        BuildingDataProvider _building;
        
        public BuyEmployeeSlotRequest(IPrice price, BuildingDataProvider building, ProductionPaymentService paymentService) : base(price, 1, paymentService)
        {
            _building = building;
            _skipValidateStep = true;
        }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_employee_slot_title"), Loca.Get("purchase_employee_slot_text"), "icon_currency_premium");
        }

        protected override void PerformPurchase()
        {
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                // OnFail is reported before the exception, so the failure is signalled even though
                // the call then throws.
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // The failure kind follows the price's currency: Default gives Balance, and any
                // other currency gives BalancePremium.
                OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
            else
            {
                Service.BuyEmployeeSlot(_building.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }

        protected override void OnPerformPurchaseSuccess(BuyEmployeeSlotResponse response)
        {
            _building.UpdateData(response.Data.Data);

            base.OnPerformPurchaseSuccess(response);
        }
    }
}
