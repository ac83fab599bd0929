using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Market
{
	/// <summary>
	/// One shelf of a market building as the server sends it; the product template is resolved
	/// from ProductId by the market manager.
	/// </summary>
	public class VOMarketShelf : IMarketShelf
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("building_instance_id")]
		public int BuildingInstanceId { get; set; }

		[JsonProperty("product_id")]
		public int? ProductId { get; set; }

		[JsonIgnore]
		public IProductTemplate Product { get; set; }

		[JsonProperty("price_factor")]
		public float PriceFactor { get; set; }

		[JsonProperty("sell_amount_factor")]
		public float SellAmountFactor { get; set; }

		[JsonProperty("sell_type")]
		public MarketSellType SellType { get; set; }

		[JsonProperty("sold_fraction")]
		public float SoldFraction { get; set; }

		[JsonProperty("stock")]
		public int Stock { get; set; }
	}
}
