/*
 * Payment request that extends an existing employee's contract for the price of its template.
 * Confirmation is asked for in every currency. The balance is checked locally before the server
 * call. The server's reply is copied onto the employee object already held by the game, so rows
 * showing it pick up the new expiry on refresh.
 */
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using System;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Payment
{
    public class ExtendEmployeeRequest : BasePaymentRequest<EmployeePaymentService, ExtendEmployeeResponse>
    {
        IEmployee _employee;
        
        public ExtendEmployeeRequest(IEmployee employee, EmployeePaymentService paymentService)
            : base(employee.Template.Price, 1, paymentService) {
            _employee = employee;
            _skipValidateStep = true;
        }

        protected override void OnValidatePriceSuccess() {
             // Never calls the base handler. The confirmation popup replaces it for all
             // currencies, unlike BuyEmployeeRequest, which asks only for premium prices.
             ShowConfirmationPopup(Loca.Get("notification_employee_expand_contract_headline"),
                Loca.Get("notification_employee_expand_contract_text"),
                _employee.Template.Quality == EmployeeQuality.QUALITY_NORMAL ? "apprentice" : "journeyman");
        }

        /// <summary>
        /// Same guard and balance check as hiring. Only the service call differs.
        /// </summary>
        protected override void PerformPurchase() {
            if (UserLevel == null || Balance == null) {
                this.OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            // we want veeery very special care for invalid requests, so let's check against the state the user sees in the game.
            if (!Balance.Balance.IsSufficient(_selectedPrice)) {
                this.OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return;
            }

            Service.ExtendEmployee(_employee.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        protected override void OnPurchasePerformed() {
            // update fields
            RemoteServices.Converter.PopulateObject(this._employee, Response.BoughtEmployee.ToString(Formatting.None), true);
            base.OnPurchasePerformed();

            IStatistics statistics = ServiceLocator.Instance.GetService<IStatistics>();
            // Extensions are counted under the same hired stat keys as new hires.
            statistics.IncrementStat(
                _employee.Template.Quality == EmployeeQuality.QUALITY_NORMAL ? "employees_apprentice_hired" : "employees_expert_hired",
                1
            );
        }
    }
}
