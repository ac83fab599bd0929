using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Production.DataTransfer
{
	/// <summary>
	/// This full class represents the JSON response to the start production request
	/// </summary>
	public class StartProductionResponse
    {
        /// <summary>
        /// Was the request successful
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Reason why it failed
        /// </summary>
        public StartProductionErrorReason Reason { get; set; }

		/// <summary>
		/// Data about the new production slot
		/// </summary>
		public JToken Slot { get; set; }

        /// <summary>
		/// Resources that were taken/given
		/// </summary>
        public ProductsChanged Products { get; set; }
    }
}
