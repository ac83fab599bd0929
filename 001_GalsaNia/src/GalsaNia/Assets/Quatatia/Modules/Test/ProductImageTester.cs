/*
 * Assigns the product template with id ProductId to the ProductImage on the same object, retrying
 * every frame until the product manager service and that template both exist, then doing nothing
 * further.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;

namespace GalsaNia.Assets.Quatatia.Modules.Test
{
    [RequireComponent(typeof(ProductImage))]
    internal class ProductImageTester : MonoBehaviour
    {
        public int ProductId = 101;

        private ProductImage _image;
        private bool _set = false;

        public void Update()
        {
            if (!_set)
            {
                _image = GetComponent<ProductImage>();
                IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

                if (productManager != null)
                {
                    IProductTemplate product = productManager.GetTemplate(ProductId);

                    if (product != null)
                    {
                        _image.Product = product;
                        // Set only after a successful assignment, so a later change to ProductId
                        // is ignored.
                        _set = true;
                    }
                }
            }
        }
    }
}
