/*
 * Shows a swipe list with one slot for each product that has an image, giving how often it was
 * produced. OnAwake builds the list provider with update and reset callbacks and an empty sprite
 * cache. Refresh stores the statistics service, filters the templates, and fills the cache with
 * each kept product's sprite before handing the list over. UpdateSlot then reads both the stored
 * service and the cache, so Refresh must run before any slot is updated.
 */
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts
{
    public class ProductStatistics : ViewModelBehavior
    {
        private SwipeListContentProvider<StatisticSlot, IProductTemplate> _pageContentProvider;
        public SwipeListConfig SwipeListConfig;

        private IStatistics _statistic;

        private Dictionary<int, Sprite> _productImages;

        public override void OnAwake()
        {
            base.OnAwake();

            // The guard keeps an existing provider if OnAwake runs again; the sprite cache below
            // is recreated each time.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<StatisticSlot, IProductTemplate>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }
            // Filled by GetTemplates and read by UpdateSlot; an id missing here makes UpdateSlot
            // throw KeyNotFoundException.
            _productImages = new Dictionary<int, Sprite>();
        }


        public void Refresh(IStatistics statistic, IProductManager productManager)
        {
            _statistic = statistic;
            _pageContentProvider.UpdateData(GetTemplates(productManager.GetTemplates()));
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        /// <summary>
        /// Returns a new list holding only products whose image sprite can be found, so every
        /// listed product has a cache entry.
        /// </summary>
        private IEnumerable<IProductTemplate> GetTemplates(IEnumerable<IProductTemplate> available)
        {
            List<IProductTemplate> valid = new List<IProductTemplate>();
            foreach (IProductTemplate product in available)
            {
                Sprite p = ProductUtils.GetProductImageSprite(product.Id);
                if (p != null)
                {
                    valid.Add(product);
                    // Indexer assignment, so a repeated product id overwrites the cached sprite
                    // instead of throwing.
                    _productImages[product.Id] = p;
                }
            }
            return valid;
        }

        void UpdateSlot(StatisticSlot sl, IProductTemplate product, int index)
        {
            // Uses the Sprite overload of StatisticSlot.Refresh; a produced count of 0 shows the
            // greyed NotAvailable icon.
            sl.Refresh(_statistic.GetActionAmount(ProductActions.PRODUCED, product.Id), _productImages[product.Id]);
        }

        void ResetSlot(StatisticSlot sl, int index)
        {
            // A count of -1 makes StatisticSlot show its Empty state.
            sl.Refresh(-1);
        }
    }
}
