/*
 * Payment request that hires one employee from a template. The base class gets the template price
 * with quantity 1, and the price-validation step is skipped. Premium prices get a confirmation
 * popup. PerformPurchase checks the balance locally before calling the payment service. On a
 * successful reply, OnPurchasePerformed links the returned employee to its template before the
 * base class continues, then raises a hiring statistic. Location and location id are only stored
 * and exposed.
 */
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using System;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Employees.Payment
{
    public class BuyEmployeeRequest : BasePaymentRequest<EmployeePaymentService, BuyEmployeeResponse>
    {
        private IEmployeeTemplate _employee;
        private WorkingPlaceType _location;
        private int? _locationId;
        private EmployeeGender? _gender;

        /// <summary>
        /// Location defaults to NONE. Skipping validation is set here and set again by the chained
        /// constructor.
        /// </summary>
        public BuyEmployeeRequest(IEmployeeTemplate employee, EmployeePaymentService paymentService) : base(employee.Price, 1, paymentService) {
            _employee = employee;
            _location = WorkingPlaceType.NONE;
            _skipValidateStep = true;        
        }

        /// <summary>
        /// Chains to the first constructor, then overrides location, location id and the optional
        /// gender.
        /// </summary>
        public BuyEmployeeRequest(IEmployeeTemplate employee, EmployeePaymentService paymentService, WorkingPlaceType location, int? locationId, EmployeeGender? gender = null)
            : this(employee, paymentService) {
            _location = location;
            _locationId = locationId;
            _gender = gender;
            _skipValidateStep = true;
        }

        public WorkingPlaceType Location {
            get { return _location; }
        }
        public int? LocationId {
            get { return _locationId; }
        }

        /// <summary>
        /// Only premium-currency prices ask for confirmation first; other currencies go straight on.
        /// The shown days are the rounded duration, e.g. 129600 seconds gives 2.
        /// </summary>
        protected override void OnValidatePriceSuccess() {
            if (_selectedPrice.Currency == Currency.Premium) {
                // The third argument selects the popup's apprentice or journeyman look. Any
                // quality other than normal counts as journeyman.
                ShowConfirmationPopup(Loca.Get("purchase_employee_title"),
                    Loca.Get("purchase_employee_content", "employee", Loca.Get("employee_" + _employee.Name), "days", Mathf.RoundToInt(_employee.DurationSeconds / 60f / 60f / 24f) + ""),
                    _employee.Quality == EmployeeQuality.QUALITY_NORMAL ? "apprentice" : "journeyman"
                );
            } else {
                base.OnValidatePriceSuccess();
            }
        }

		/// <summary>
		/// Sends the buy call only when both providers exist and the visible balance covers the
		/// selected price.
		/// </summary>
		protected override void PerformPurchase()
		{
			if (UserLevel == null || Balance == null) {
				// A missing provider is reported as an invalid payment and then also thrown, so
				// the failure callback runs before the exception propagates.
				this.OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

			// we want veeery very special care for invalid requests, so let's check against the state the user sees in the game.
            if (!Balance.Balance.IsSufficient(_selectedPrice)) {
                // Default-currency shortfalls map to Balance, and every other currency maps to
                // BalancePremium.
                this.OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return;
            }

            // A missing gender is sent as null. A set gender is sent as its enum name in lower
            // case.
            Service.BuyEmployee(_employee.Id, _gender.HasValue ? _gender.Value.ToString().ToLower() : null, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

        protected override void OnPurchasePerformed() {
            // Attached before the base class runs, so later readers of Name or GetSprite, which
            // both use Template, find it set.
            Response.BoughtEmployee.Template = _employee;
            base.OnPurchasePerformed();
            IStatistics statistics = ServiceLocator.Instance.GetService<IStatistics>();
            // Any quality other than normal is counted as an expert hire.
            statistics.IncrementStat(
                _employee.Quality == EmployeeQuality.QUALITY_NORMAL ? "employees_apprentice_hired" : "employees_expert_hired",
                1
            );
        }
    }
}
