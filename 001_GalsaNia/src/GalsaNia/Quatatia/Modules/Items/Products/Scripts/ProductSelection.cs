/*
 * Scrolling, category-filtered list of the warehouse products that have a positive count,
 * optionally restricted to market goods. Filter toggles map to product categories. A toggle
 * turning on sets the filter and rebuilds the list, and every ProductsChangedMessage also rebuilds
 * it. A swipe-list content provider recycles the rows, binding each one to a product and the
 * shared toggle group and clearing it when it is recycled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class ProductSelection : ViewModelBehavior
    {
        [Serializable]
        public class ProductFilter
        {
            public Toggle Toggle;
            public ProductCategory Category;
        }

        public Animator WindowAnimator;

        public SwipeListConfig SwipeListConfig;

        public ToggleGroup ToggleGroup;

        public bool MarketGoodsOnly;
        
        public List<ProductFilter> Filter;

        private ProductCategory _filteredCategory;

        private SwipeListContentProvider<UserProductViewModel, IUserProduct> _pageContentProvider;

        private IProductManager _productManager;

        private bool repositionScrollRect;

        protected override void Init()
        {
            base.Init();

            // The provider is created once and survives repeated Init calls.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<UserProductViewModel, IUserProduct>(SwipeListConfig);
                _pageContentProvider.UpdateDelegate = UpdateProduct;
                _pageContentProvider.ResetDelegate = ResetProduct;
            }

            AddSubscribtionForCleanup(_bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));

            // First throws when Filter has no All entry, so one is required. If its toggle is
            // already on, no change event will fire, so the list is built directly. Otherwise
            // switching the toggle on calls ToggleChanged, which builds the list.
            ProductFilter filter = Filter.First(f => f.Category == ProductCategory.All);
            if (filter.Toggle.isOn)
            {
                _filteredCategory = filter.Category;
                RefreshProducts();
            }
            else
            {
                filter.Toggle.isOn = true;
            }
        }

        protected override void LateInit()
        {
            base.LateInit();

        }

        protected override void registerServices()
        {
            base.registerServices();

            _productManager = _serviceLocator.GetService<IProductManager>();
        }

        public void ToggleChanged(Toggle toggle)
        {
            if (toggle.isOn)
            {
                SetFilter(Filter.First(f => f.Toggle == toggle).Category);
            }
        }

        private void SetFilter(ProductCategory category)
        {
            _filteredCategory = category;
            RefreshProducts();
        }

        private void RefreshProducts()
        {
            IEnumerable<IUserProduct> filteredProducts = _productManager.GetWarehouse().Products.ToList();
			// Category is treated as bit flags: a product passes when its category shares any bit
			// with the selected one.
			filteredProducts = filteredProducts.Where(product => product.Count > 0 && (product.ProductTemplate.Category & _filteredCategory) > 0 && (!MarketGoodsOnly || product.ProductTemplate.MarketGood));

            // Tells parent objects to drop the current selection before the rows are rebound;
            // receivers are optional.
            gameObject.SendMessageUpwards("UserProductDeselected", SendMessageOptions.DontRequireReceiver);

            _pageContentProvider.UpdateData(filteredProducts);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            RefreshProducts();
        }

        private void UpdateProduct(UserProductViewModel vm, IUserProduct data, int index)
        {
            // Joining the shared group keeps at most one row selected.
            vm.Toggle.group = ToggleGroup;
            vm.UserProduct = data;
        }

        private void ResetProduct(UserProductViewModel vm, int index)
        {
            vm.UserProduct = null;
        }
    }
}
