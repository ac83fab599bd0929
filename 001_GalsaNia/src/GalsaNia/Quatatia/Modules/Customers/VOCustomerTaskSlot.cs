/*
 * Describes one customer task slot: requested product, target amount, whether it can be declined
 * and the assigned customer, with checks against current product stock. Stock is read through one
 * product manager fetched lazily from the service locator and shared by all slots.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class VOCustomerTaskSlot : ICustomerTaskSlot
    {
        public int Id { get; set; }

        [JsonProperty("product_id")]
        public int? ProductId { get; set; }

        private static IProductManager _productManager;

        public int? Target { get; set; }

        public bool Declinable { get; set; }

        public IProductTemplate Product { get; set; }

        public CustomerModule AssignedCustomer { get; set; }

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
        /// A slot counts as having a task only when it has a product id.
        /// </summary>
        public bool HasTask()
        {
            return ProductId.HasValue;
        }

        public bool MayFulfill()
        {
            // Target 5 with 5 products held gives true; no target gives false. With a target set,
            // ProductId must have a value or reading Value throws.
            return Target.HasValue && ProductManager.GetProductCount(ProductId.Value) >= Target.Value;
        }

        public bool HasSomeProducts()
        {
            // Needs a task: reading ProductId.Value on a slot without one throws.
            return ProductManager.GetProductCount(ProductId.Value) > 0;
        }
    }
}
