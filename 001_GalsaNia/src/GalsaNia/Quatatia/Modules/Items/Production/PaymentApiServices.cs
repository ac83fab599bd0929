using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Items.Production {
    /// <summary>
    /// Result payload of a production slot purchase; Success reports the outcome of the purchase
    /// itself.
    /// </summary>
    public class BuyProductionSlotResponseData {
        /// <summary>
        /// Tells whether the operation was successfull.
        /// </summary>
        public bool Success { get; set; }
    }

    /// <summary>
    /// Wraps the slot purchase result in the common payment response shape.
    /// </summary>
    public class BuyProductionSlotResponse : GalsaNia.Quatatia.Payment.PaymentResponse {
        /// <summary>
        /// Information about the purchase of a production slot.
        /// </summary>
        public BuyProductionSlotResponseData Data { get; set; }
    }
}
