/*
 * Deserializes a warehouse's capacity and its list of product entries. The list is exposed as
 * IUserProduct through an explicit interface member that JSON ignores.
 */
using System.Collections.Generic;

using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public class WarehouseData : IWarehouseData
	{
		public WarehouseData()
		{
		}

		
		#region IWarehouseData Members

	
		[JsonIgnore]
		IEnumerable<IUserProduct> IWarehouseData.Products
		{
			// Enumerable.Cast throws ArgumentNullException if UserProducts is null.
			get { return UserProducts.Cast<IUserProduct>(); }
		}

		[JsonProperty("warehouse_space")]
		public float warehouse_space {get; set; }
		
		public int WarehouseSpace
		{
			// The cast truncates the stored float, so 12.7 reads back as 12.
			get { return (int)warehouse_space; }
			set { warehouse_space = value; }
		}

		[JsonProperty("user_products")]
		public List<VOUserProduct> UserProducts { get; set; }

		
		#endregion
	}
}
