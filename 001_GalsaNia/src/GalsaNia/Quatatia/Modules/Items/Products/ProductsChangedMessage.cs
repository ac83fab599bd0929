/*
 * Message-bus notice that products changed, mapping each product template to an amount. The
 * dictionary is kept by reference, not copied.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductsChangedMessage : MessageBase
    {
        public ProductsChangedMessage(object sender, Dictionary<IProductTemplate, int> products)
            : base(sender)
        {
            Products = products;
        }

        public Dictionary<IProductTemplate, int> Products { get; private set; }
    }
}
