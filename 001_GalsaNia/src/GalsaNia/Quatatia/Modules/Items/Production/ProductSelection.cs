/*
 * Checks whether the product manager's stock covers every source product of a conversion,
 * multiplied by the requested quantity, and that check alone decides whether producing is allowed.
 */
using GalsaNia.Quatatia.Modules.Items.Products;




namespace GalsaNia.Quatatia.Modules.Items.Production
{
    /// <summary>
    /// A selection of products that a user wants to produce.
    /// </summary>
    public class ProductSelection : IProduction
    {
        public IProductConversion ProductConversion { get; set; }
        public int Quantity { get; set; }
        public bool Unlocked { get; set; }
        public IProductManager ProductManager { get; set; }

        public bool MayProduce
        {
            get
            {
                return HasAllResources;
            }
        }

        public bool HasAllResources
        {
            get
            {
                foreach(var source in ProductConversion.ProductSources)
                {
                    int available = ProductManager.GetProductCount(source.Product.Id);
                    // Each source's per-unit amount is scaled by the batch size: a source needing
                    // 2 with Quantity 3 requires 6 in stock, so a count of 5 fails.
                    if(available < source.Quantity*Quantity)
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
