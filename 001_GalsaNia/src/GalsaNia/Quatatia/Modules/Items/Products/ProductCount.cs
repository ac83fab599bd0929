/*
 * Pairs a product template with a count; the subclass adds a user count.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public class ProductCount
	{
		public IProductTemplate Product;
		public int Count;
	}
	
	public class ProductUserCount : ProductCount
	{
		public int UserCount;
	}
}
