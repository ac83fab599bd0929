/*
 * Server reply to a market shelf change: the product updates it inherits, the changed shelf as raw
 * JSON, and success and warehouse-overflow flags.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Market
{
	public class ChangeMarketShelfResponse : ProductsChanged
	{
		[JsonProperty("market_shelf")]
		public JToken MarketShelf { get; set; }

		public bool Success { get; set; }

		[JsonProperty("warehouse_exceeded")]
		public bool WarehouseExceeded { get; set; }
	}
}
