/*
 * Supplies a task's icon resource path, fixed at construction from a product id via ProductUtils
 * or from a category name.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;

namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
	public class ProductTaskIconProvider : ITaskIconProvider
	{
		private string _iconname;

		public ProductTaskIconProvider(int productId)
		{
			_iconname = ProductUtils.GetProductSpriteName(productId);
		}

		public ProductTaskIconProvider(ProductCategory category)
		{
			// A category value with no enum name makes GetName return null, leaving only the
			// prefix.
			_iconname = "Sprites/Icons/icon_category_" + System.Enum.GetName(typeof(ProductCategory), category);
		}

		public ProductTaskIconProvider()
		{
			_iconname = "TODO: put the right name here";
		}

		public string GetIconName()
		{
			return _iconname;
		}
	}
}
