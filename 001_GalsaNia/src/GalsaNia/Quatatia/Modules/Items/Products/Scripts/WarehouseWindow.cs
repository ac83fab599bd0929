/*
 * Warehouse window with a storage progress bar (total units stored against warehouse space), a
 * product detail panel and an upgrade button for the warehouse building. The bar is redrawn on
 * storage-space changes, on product changes and when a product is removed. Services are resolved
 * in registerServices and used from Init onward. Init subscribes and initialises the upgrade
 * button, DeInit releases the button, and LateInit asks the tutorial system to refresh.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Storage.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class WarehouseWindow : BaseWindow
    {
        public GameObject Pager;
        public WarehouseProductInfoViewModel ProductInfo;

        public ProgressBar StorageSpaceProgressBar;

        private IProductManager _productManager;
        private IUserLevelProvider _userlevel;
        private ISoundManager _soundManager;
        private IUpgradeManager _upgradeManager;

        public UpgradeButton UpgradeButton;

        public override void OnAwake()
        {
            base.OnAwake();
            checkForDevice();
        }

        protected override void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<StorageSpaceChangedMessage>(OnStorageSpaceChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));
            RefreshProgressBar();

            UpgradeButton.Init(_productManager.GetWarehouseBuilding());
        }

        protected override void LateInit()
        {
            base.LateInit();
            _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
        }

        protected override void DeInit()
        {
            base.DeInit();

            UpgradeButton.DeInit();
        }

        private void OnStorageSpaceChanged(StorageSpaceChangedMessage msg)
        {
            // A change event that leaves the space value the same is ignored.
            if (msg.Old.Space != msg.New.Space)
            {
                RefreshProgressBar();
            }
        }

        private void checkForDevice()
        {
        }

        protected override void registerServices()
        {
            base.registerServices();

            _productManager = _serviceLocator.GetService<IProductManager>();
            _userlevel = _serviceLocator.GetService<IUserLevelProvider>();
            _soundManager = _serviceLocator.GetService<ISoundManager>();
            _upgradeManager = _serviceLocator.GetService<IUpgradeManager>();
        }

        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            RefreshProgressBar();
        }

        private void RefreshProgressBar()
        {
            if (StorageSpaceProgressBar != null)
            {
                // Example: WarehouseSpace 100 and stored counts of 20, 15 and 5 put the bar at 40
                // of 100.
                StorageSpaceProgressBar.MaxAmount = _productManager.GetWarehouse().WarehouseSpace;
                StorageSpaceProgressBar.CurrentAmount = _productManager.GetWarehouse().Products.Sum(each => each.Count);
            }
        }

        /// <summary>
        /// Reached via SendMessageUpwards from a selected UserProductViewModel row, which passes
        /// its product.
        /// </summary>
        public void UserProductSelected(IUserProduct product)
        {
            ProductInfo.UserProduct = product;
        }

        public void OnChangePage(Scrollbar scrollbar)
        {}

        /// <summary>
        /// Removing a product only redraws the progress bar here.
        /// </summary>
        public void OnRemoveProduct(IUserProduct product)
        {
            RefreshProgressBar();
        }
    }
}
