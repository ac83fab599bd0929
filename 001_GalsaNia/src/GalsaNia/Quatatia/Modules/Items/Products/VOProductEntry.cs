/*
 * Product id and amount pair whose template is looked up from the product manager on first access
 * and then cached.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    [Serializable]
    public class VOProductEntry
    {
        [JsonProperty("product_id")]
        public int ProductId { get; set; }
        /// <summary>
        /// Has no JsonProperty attribute, so JSON maps it by its own name.
        /// </summary>
        public int Amount { get; set; }

        private IProductTemplate _productTemplate;
        public IProductTemplate ProductTemplate
        {
            get
            {
                // A null lookup result is not cached, so the lookup repeats on the next access.
                if (_productTemplate == null)
                {
                    _productTemplate = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(ProductId);
                }
                return _productTemplate;
            }
        }
    }
}
