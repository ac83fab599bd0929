/*
 * Task progress for producing one product, read from the produced statistic for that product id.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks.Progress;

namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
	public class CollectProductProgress : StatisticTaskProgress
	{
		private IProductManager _productManager;
		private int _productId;

		private IStatistics _statistic;

		private string _stat;

		public CollectProductProgress(IStatistics statistic, string stat, IProductManager productManager, string productId)
            : base(statistic, stat)
		{
			_productManager = productManager;
			// A non-numeric id fails to parse and leaves _productId at 0.
			int.TryParse(productId, out _productId);

			_statistic = statistic;
			_stat = stat;
		}

		/// <summary>
		/// The start count and the current progress read the same statistic at different moments.
		/// </summary>
		public override float CalcStartCount()
		{
			return _statistic.GetActionAmount("produced", _productId);
		}

		/// <summary>
		/// Only the intermediate progress
		/// </summary>
		public override float CalcProgress()
		{
			return _statistic.GetActionAmount("produced", _productId);
		}
	}
}
