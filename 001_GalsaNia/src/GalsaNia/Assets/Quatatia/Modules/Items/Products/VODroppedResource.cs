using Newtonsoft.Json;

namespace Galsania.Assets.Quatatia.Modules.Items.Products
{
	/// <summary>
	/// Represents a dropped resource on the field
	/// </summary>
	[System.Serializable, JsonObject]
    public class VODroppedResource
    {
        /// <summary>
        /// Gets or sets the product identifier of the dropped product.
        /// </summary>
        /// <value>The product identifier.</value>
        [JsonProperty("id")]
        public int ProductId { get; set; }


        /// <summary>
        /// Gets or sets the amount of the dropped resource.
        /// </summary>
        /// <value>The amount.</value>
        [JsonProperty("amount")]
        public int Amount { get; set; }


        /// <summary>
        /// Gets or sets the x coordinate of the dropped resource
        /// </summary>
        /// <value>The cell x.</value>
        [JsonProperty("cell_x")]
        public int CellX { get; set; }


        /// <summary>
        /// Gets or sets the y coordinate of the dropped resource
        /// </summary>
        /// <value>The cell y.</value>
        [JsonProperty("cell_y")]
        public int CellY { get; set; }
    }
}
