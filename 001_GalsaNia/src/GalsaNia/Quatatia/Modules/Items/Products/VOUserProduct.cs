/*
 * Holds one warehouse entry as a product id and a count read from JSON.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	[JsonObject]
	[System.Serializable]
	public class VOUserProduct : IUserProduct
	{
		public VOUserProduct()
		{
			
		}
		
		#region IUserProduct Members

		[JsonProperty("id")]
		public int ProductId { get; set; }

		[JsonProperty("count")]
		public int Count { get; set; }

		/// <summary>
		/// This property has no JsonProperty key, unlike ProductId and Count.
		/// </summary>
		public IProductTemplate ProductTemplate { get; set; }

		#endregion
	}
}
