using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
	/// <summary>
	/// This full class represents the JSON response to the collect request
	/// </summary>
	public class CollectProductsResponse
    {
        /// <summary>
        /// Was the request successful
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The ID of the production slot
        /// </summary>
        [JsonProperty("slot_id")]
        public int SlotId { get; set; }

        /// <summary>
        /// Products that were dropped on collection
        /// </summary>
        [JsonProperty("dropped_resources")]
        public List<Products.ProductChanged> DroppedProducts { get; set; }
    }
}
