using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment {
	/// <summary>
	/// The low-level interface to the web-API concerned with production payments.
	/// </summary>
	public class ProductionPaymentService : BaseService {
		/// <summary>
		/// All calls of this service go to the "Payment" area of the web API.
		/// </summary>
		public ProductionPaymentService(IRemoteServices remoting) : base(remoting, "Payment") {
		}
        /// <summary>
        /// Finish a production that takes place in a diamond payed production slot.
        /// </summary>
        /// <param name="slotId">The id of the production slot to finish</param>
        public void FinishProduction(int slotId, Action<BuyFinishProductionResponse> resultCallback,
            Action<WebError> errorCallback = null)
        {
            // The call name must match the server-side operation; the slot id is the only argument
            // sent.
            var call = new UpJsonCall<BuyFinishProductionResponse>(this, "finishProduction");
            call.Call(resultCallback, errorCallback, slotId);
        }
        /// <summary>
        /// Buys a production slot.
        /// </summary>
        /// <param name="slotId">The id of the production slot to buy</param>
        public void BuyProductionSlot(int slotId, Action<BuyProductionSlotResponse> resultCallback,
            Action<WebError> errorCallback = null)
        {
            // Same call shape as finishing a production; only the operation name and response type
            // differ.
            var call = new UpJsonCall<BuyProductionSlotResponse>(this, "buyProductionSlot");
            call.Call(resultCallback, errorCallback, slotId);
        }
        /// <summary>
        /// Buys a employee slot.
        /// </summary>
        /// <param name="buildingId">The id of the building into which the additional employeeslot was placed</param>
        public void BuyEmployeeSlot(int buildingId, Action<BuyEmployeeSlotResponse> resultCallback,
            Action<WebError> errorCallback = null)
        {
            // Unlike the slot calls, this one is keyed by building id, not by slot id.
            var call = new UpJsonCall<BuyEmployeeSlotResponse>(this, "buyEmployeeSlot");
            call.Call(resultCallback, errorCallback, buildingId);
        }
	}
}
