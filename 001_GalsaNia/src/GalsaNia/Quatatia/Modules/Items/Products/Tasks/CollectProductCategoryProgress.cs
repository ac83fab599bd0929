/*
 * Task progress for producing goods of one category: it looks up the produced statistic for all
 * template ids in that category and returns it as the progress.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
	public class CollectProductCategoryProgress : Quatatia.Modules.Tasks.ITaskProgress
	{
		private IProductManager _productManager;
		private ProductCategory _cat;

		private IStatistics _statistic;

		public CollectProductCategoryProgress(IStatistics statistic, IProductManager productManager, ProductCategory cat)
		{
			_productManager = productManager;

			_statistic = statistic;
			_cat = cat;
		}

		/// <summary>
		/// Only the intermediate progress
		/// </summary>
		public float CalcProgress()
		{
			float progressValue = 0;

			// The ids are fetched on each call, so templates added later are included.
			IEnumerable<int> productIds = _productManager.GetTemplateIdsOfCategory(_cat);

			progressValue = _statistic.GetActionAmount("produced", productIds);

			return progressValue;
		}
	}
}
