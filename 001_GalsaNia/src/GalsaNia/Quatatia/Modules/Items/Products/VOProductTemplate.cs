/*
 * Holds one product definition read from JSON, with each stored property bound to a snake_case key
 * through JsonProperty. The two translation properties are computed from Id and GameObjectType
 * rather than stored.
 */
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	[JsonObject]
	[System.Serializable]
	public class VOProductTemplate : IProductTemplate
	{
		#region IProductTemplate Members

		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("game_object_type")]
		public string GameObjectType { get; set; }
		
		[JsonProperty("sell_price_id")]
		public int SellPriceId { get; set; }
		
		[JsonProperty("category")]
		public ProductCategory Category { get; set; }

		[JsonProperty("include_category")]
		public int IncludeCategory { get; set; }

		[JsonProperty("size")]
		public int Size { get; set; }

		[JsonProperty("stage")]
		public int Stage { get; set; }

		[JsonProperty("collect_xp")]
		public int CollectXP { get; set; }
		
		[JsonProperty("merchant_duration")]
		public int MerchantDuration { get; set; }

		[JsonProperty("grow_duration")]
		public int GrowDuration { get; set; }

		[JsonProperty("sell_price")]
		public int SellPrice { get; set; }

		[JsonProperty("sell_currency")]
		public Currency SellCurrency { get; set; }

		[JsonProperty("sell_normalized")]
		public int SellNormalized { get; set; }

		[JsonProperty("market_good")]
		public bool MarketGood { get; set; }

		/// <summary>
		/// Looks up localized text under a key built from Id; for example, Id 12 looks up
		/// "product_12_name".
		/// </summary>
		public string Translation { get { return Loca.Get("product_" + Id + "_name"); } }
		/// <summary>
		/// Returns only the key string and does not look it up, so GameObjectType "corn" yields
		/// "corn_desc".
		/// </summary>
		public string DescriptionTranslation { get { return GameObjectType + "_desc"; } }
		
		#endregion
	}
}
