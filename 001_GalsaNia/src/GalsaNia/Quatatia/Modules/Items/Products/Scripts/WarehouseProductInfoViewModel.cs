/*
 * Detail panel for the selected warehouse product, showing its name, its image, the products it is
 * made from, the products it can be turned into, and a sell button. Selection arrives through a
 * toggle or by assigning UserProduct, which sets the inherited Template and so triggers Refresh.
 * Init resolves services, subscribes to product changes and builds both lists before its first
 * Refresh. Refresh for a product with a positive count uses those lists and the tutorial manager,
 * so it relies on Init having run.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class WarehouseProductInfoViewModel : ProductViewModel
    {
        public GameObject SelectionContent;

        public GameObject EmptyContent;

        public Button SellButton;

        IUserProduct _userProduct;

        private IProductionManager _productionManager;

        private IProductManager _productManager;

        private ITutorialManager _tutorialManager;

        public ListConfig PreceedingProductConfig;

        private ListProvider<IProductTemplate, Scripts.ProductQuantity> _preceedingProducts;

        public ListConfig SucceedingProductConfig;
        private ListProvider<IProductTemplate, Scripts.ProductQuantity> _succeedingProducts;

        public IUserProduct UserProduct
        {
            get
            {
                return _userProduct;
            }

            set
            {
                _userProduct = value;
                // Null clears Template too, which through Refresh shows the empty content.
                Template = value == null ? null : value.ProductTemplate;
            }
        }

        public void ToggleProduct(Toggle t)
        {
            if (t.isOn)
            {
                // The toggle must sit on an object that holds a UserProductViewModel.
                UserProductViewModel vm = t.GetComponent<UserProductViewModel>();
                UserProduct = vm.UserProduct;
            }
        }

        protected override void Init()
        {
            base.Init();

            _productionManager = _serviceLocator.GetService<IProductionManager>();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _tutorialManager = _serviceLocator.GetService<ITutorialManager>();

            AddSubscribtionForCleanup(_bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));

            if (_preceedingProducts == null)
            {
                _preceedingProducts = new ListProvider<IProductTemplate, Scripts.ProductQuantity>(PreceedingProductConfig);
                _preceedingProducts.UpdateDelegate = UpdateProductImage;
            }

            if (_succeedingProducts == null)
            {
                _succeedingProducts = new ListProvider<IProductTemplate, Scripts.ProductQuantity>(SucceedingProductConfig);
                _succeedingProducts.UpdateDelegate = UpdateProductImage;
            }

            Refresh();
        }

        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            Refresh();
        }

        public void SellProduct()
        {
            _productManager.SellProduct(UserProduct);
        }

        protected override void Refresh()
        {
            // A missing or used-up product shows the empty state and skips the base refresh, so
            // the name and image keep their previous values.
            if (_userProduct == null || _userProduct.Count <= 0)
            {
                SelectionContent.SetActive(false);
                EmptyContent.SetActive(true);
                return;
            }

            base.Refresh();

            // Selling stays disabled until the tutorial with this id is finished.
            SellButton.interactable = _tutorialManager.IsTutorialFinished("tutorial_015");

            SelectionContent.SetActive(true);
            EmptyContent.SetActive(false);

            _preceedingProducts.UpdateData(_productionManager.GetSourcesForProduct(Template));
            _succeedingProducts.UpdateData(_productionManager.GetResultsForProduct(Template));
        }

        /// <summary>
        /// These rows show only the product image. The count label is hidden, and highlighting and
        /// user counts are turned off before ProductCount is assigned, because that assignment
        /// redraws the row.
        /// </summary>
        private void UpdateProductImage(Scripts.ProductQuantity vm, IProductTemplate template)
        {
            vm.Count.gameObject.SetActive(false);
            vm.HighlightValidCount = false;
            vm.ShowUserCount = false;

            vm.ProductCount = new ProductUserCount
            {
                Product = template
            };
        }
    }
}
