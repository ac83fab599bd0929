/*
 * A merchant task read from JSON that names the wanted product, the required amount and the
 * product template. MayFulfill and HasSomeProducts compare the current product count with that
 * target.
 */
using Newtonsoft.Json;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace Galsania.Quatatia.Modules.Merchant.ValueObjects
{
    public class VOMerchantTask
    {
        [JsonProperty("customer_task_id")]
        public int Id { get; set; }

        [JsonProperty("product_id")]
        public int ProductId { get; set; }

        public int Target { get; set; }

        public IProductTemplate Product { get; set; }

        private static IProductManager _productManager;
        /// <summary>
        /// The manager is looked up on first use and cached in a static field that every task
        /// shares.
        /// </summary>
        private static IProductManager ProductManager
        {
            get
            {
                if (_productManager == null)
                {
                    _productManager = ServiceLocator.Instance.GetService<IProductManager>();
                }
                return _productManager;
            }
        }

        /// <summary>
        /// Equality counts as fulfilled: an owned count of 4 with a target of 4 returns true.
        /// </summary>
        public bool MayFulfill()
        {
            return ProductManager.GetProductCount(ProductId) >= Target;
        }

        public bool HasSomeProducts()
        {
            return ProductManager.GetProductCount(ProductId) > 0;
        }
    }
}
