/*
 * Task trigger that fires at most once per ProductsChangedMessage, when an entry has a positive
 * amount and matches the optional category and id filters.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
    public class CollectProductTaskTrigger : BaseTaskTrigger
    {
		ProductCategory _cat;
		int _productId;

		/// <summary>
		/// Zero for either filter means any; when both filters are given, both must match.
		/// </summary>
		public CollectProductTaskTrigger(IMessageBus bus, ProductCategory cat = 0, int productId = 0)
		{
			_cat = cat;
			_productId = productId;

			AddSubscription(bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));
		}

		private void OnProductsChanged(ProductsChangedMessage msg)
		{
			if (msg.Products != null)
			{
				foreach(KeyValuePair<IProductTemplate, int> p in msg.Products)
				{
					// Example: with a category set and id 0, an entry of amount 3 whose category
					// shares a bit triggers. Entries with zero or negative amounts never do.
					if (p.Value > 0)
					{
						bool catOk = false;
						bool productIdOk = false;

						// If category isn't given, all categories are accepted
						if (_cat == 0 || (p.Key.Category & _cat) > 0)
						{
							catOk = true;
						}

						// If product id isn't given, all products are accepted
						if (_productId == 0 || _productId == p.Key.Id)
						{
							productIdOk = true;
						}

						if (catOk && productIdOk)
						{
							Trigger();
							return;
						}
					}
				}
			} 
        }
    }
}
