/*
 * Keeps the player's product templates and warehouse stock in memory, applies changes to them and
 * announces each change on the message bus. Start-up runs in a fixed order. InitializeSelf
 * subscribes to the ProductService calls and feeds the cached template response into
 * getProducts_OnComplete. That method takes the cached warehouse or requests it, and
 * getWarehouse_OnComplete finally marks the service initialized. Stock changes go through
 * UpdateProduct and SetProduct on the shared warehouse data, except that a sale is applied only
 * when the server reply reaches sellProduct_OnComplete; the class also builds produce, sell and
 * statistic tasks and shows the warehouse-full popup that leads to a warehouse upgrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products.Tasks;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Plants;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Storage;
using GalsaNia.Quatatia.Modules.Storage.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.WebServices;
using Galsania.Quatatia.Modules.StartData;
using UnityEngine;
using Galsania.Assets.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Publishes itself as a task handler during InitializeSelf. CreateTask answers only the types
    /// in its switch and in _taskStats and returns null for any other type.
    /// </summary>
    public class ProductManager : InitializableService, IProductManager, ITaskHandler
    {
        /// <summary>
        /// Reason string matched by ShowSpaceExceededPopup; any other reason shows nothing.
        /// </summary>
        private const string COLLECTION_FAILURE_WAREHOUSE_FULL = "warehouse_full";

        private readonly ProductService _service;

        /// <summary>
        /// Template list from getProducts; while it is null, GetTemplate and GetTemplates return
        /// null.
        /// </summary>
        private VOProductTemplate[] _templates;
        /// <summary>
        /// Stock and capacity from getWarehouse. Each warehouse response replaces it whole, and
        /// every count change mutates it in place.
        /// </summary>
        private WarehouseData _warehouseData;
        private IBalanceProvider _balanceProvider;
        private IEntityManager _entities;
        private ICardManager _cardManager;
        private StartDataManager _startDataManager;
        /// <summary>
        /// Filled by GetWarehouseBuilding once a warehouse entity is found, and reused after that.
        /// </summary>
        private BuildingDataProvider _warehouseBuilding;
        /// <summary>
        /// Task types answered by one global statistic field rather than a per-product stat action;
        /// seeded by InitTaskStats and extended by AddTaskStat.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;
        private IStatistics _statistics;
        private IUpgradeManager _upgradeManager;

        /// <summary>
        /// Per-category cache of matching template ids, filled on the first query for each category
        /// value.
        /// </summary>
        private Dictionary<ProductCategory, IEnumerable<int>> _templatesByCategory;

        /// <summary>
        /// The entity manager of the current instance is resolved once here, so warehouse searches
        /// use that instance's entities. _taskStats is built before InitializeSelf, so AddTaskStat
        /// works as soon as the object exists.
        /// </summary>
        public ProductManager(
            ProductService service,
            IMessageBus messageBus,
            IStatistics statistic,
            IBalanceProvider balanceProvider,
            IStatistics statistics,
            ICardManager cards,
            IInstanceManager instances,
            IUpgradeManager upgradeManager,
            StartDataManager startDataManager
        ) : base(messageBus)
        {
            _service = service;
            _balanceProvider = balanceProvider;
            _statistics = statistics;
            _cardManager = cards;
            _entities = instances.Current.EntityManager;
            _upgradeManager = upgradeManager;
            _startDataManager = startDataManager;

            _templatesByCategory = new Dictionary<ProductCategory, IEnumerable<int>>();
            InitTaskStats();
        }

        /// <summary>
        /// Each stored unit counts as one space whatever its product's size; for example, stocks of
        /// 4 and 6 give 10.
        /// </summary>
        private int _WarehouseSpaceUsed
        {
            get
            {
                return _warehouseData.UserProducts.Sum(each => each.Count);
            }
        }

        #region IInitializable

        /// <summary>
        /// Detaches the six handlers attached in InitializeSelf so later service replies no longer
        /// reach this object.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _service.getProducts.OnComplete -= getProducts_OnComplete;
            _service.getProducts.OnError -= getProducts_OnError;
            _service.sellProduct.OnComplete -= sellProduct_OnComplete;
            _service.sellProduct.OnError -= sellProduct_onError;
            _service.getWarehouse.OnComplete -= getWarehouse_OnComplete;
            _service.getWarehouse.OnError -= getWarehouse_OnError;
        }

        protected override void InitializeSelf()
        {
            _service.getProducts.OnComplete += getProducts_OnComplete;
            _service.getProducts.OnError += getProducts_OnError;
            _service.sellProduct.OnComplete += sellProduct_OnComplete;
            _service.sellProduct.OnError += sellProduct_onError;
            _service.getWarehouse.OnComplete += getWarehouse_OnComplete;
            _service.getWarehouse.OnError += getWarehouse_OnError;

            // Uses the start-data response instead of a request. This sets _templates first and
            // then loads the warehouse, so templates exist before warehouse data needs them.
            getProducts_OnComplete(_startDataManager.CachedResponse.Products_getProducts);

            _bus.Publish(new RegisterTaskHandlerMessage(this));
        }

        public override int PriorityNum
        {
            get { return 0; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        #endregion IInitializable

        #region IProductManager implementation

        /// <summary>
        /// Only opens the sell popup. No request is sent and no stock changes until the player
        /// presses sell and the server reply is handled.
        /// </summary>
        public void SellProduct(IUserProduct product)
        {
            _bus.Publish(new ShowPopupMessage(
                this,
                typeof(SellProductNotification),
                new[]
                {
                    new NotificationButton(Loca.Get("global_button_sell"), OnSellProduct)
                },
                new SellProductNotificationData()
                {
                    Product = product
                }
            ));
        }

        private void OnSellProduct(INotification notification)
        {
            // The sell amount is read from the popup notification, not from the product passed to
            // SellProduct.
            var data = notification as SellProductNotification;
            _service.SellProduct(data.Product.ProductTemplate, data.SellAmount);
        }

        public BuildingDataProvider GetWarehouseBuilding()
        {
            // Searches only while nothing is cached and keeps the first warehouse building found.
            // If none exists, it returns null and the search repeats on the next call.
            if (_warehouseBuilding == null)
            {
                GameEntity warehouse = _entities.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
                    .Where(each => each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.WAREHOUSE)
                    .FirstOrDefault();

                if (warehouse != null)
                {
                    _warehouseBuilding = warehouse.GetModule<BuildingDataProvider>();
                }
            }

            return _warehouseBuilding;
        }

        public bool WarehouseUpgradesLeft()
        {
            BuildingDataProvider warehouse = GetWarehouseBuilding();

            if (warehouse != null)
            {
                // Without a warehouse building there is nothing to upgrade, so the method returns
                // false.
                return _upgradeManager.HasNextUpgrade(warehouse.Id, warehouse.Template.id);
            }

            return false;
        }

        public IWarehouseData GetWarehouse()
        {
            return _warehouseData;
        }

        public bool HasWarehouseSpace(int productsToAdd, bool showExceededPopup = true)
        {
            // Example: used 10 and space 12; adding 2 gives 12 <= 12, which is true, while adding
            // 3 gives false and shows the popup unless suppressed.
            bool hasSpace = _WarehouseSpaceUsed + productsToAdd <= _warehouseData.WarehouseSpace;

            if (!hasSpace && showExceededPopup)
            {
                ShowWarehouseSpaceExceeded();
            }

            return hasSpace;
        }

        public void ShowWarehouseSpaceExceeded()
        {
            NotificationConfig config = new NotificationConfig(typeof(StandardNotification),
                new[] { new NotificationButton("   " + Loca.Get("popup_warehouse_space_exceeded_button") + "   ", OnWarehousePopupButtonClicked, sound: "button_ok") },
                new StandardNotificationData()
                {
                    Title = Loca.Get("popup_warehouse_space_exceeded_title"),
                    Content = Loca.Get("popup_warehouse_space_exceeded_warehouse_full"),
                    Icon = "error",
                    ShowInForeignPark = true
                }
            );

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        /// <summary>
        /// amount may be negative to shrink capacity. The message carries the old and new capacity,
        /// for example 20 and 25 for amount 5, and stored products are not checked against the new
        /// size.
        /// </summary>
        public void ChangeWarehouseSpace(int amount)
        {
            VOStorage oldStorage = new VOStorage(_warehouseData.WarehouseSpace);

            _warehouseData.WarehouseSpace += amount;

            _bus.Publish(new StorageSpaceChangedMessage(this, oldStorage, new VOStorage(_warehouseData.WarehouseSpace)));
        }

        public void AddProduct(IProductTemplate product, int amount)
        {
            AddProduct(product.Id, amount);
        }

        public void AddProduct(int prodId, int amount)
        {
            UpdateProduct(prodId, amount);
        }

        public void DropProduct(VODroppedResource drop,int cellX, int cellY)
        {
            // The collect effect is shown only for a known template, but the stock is added in any
            // case.
            VOProductTemplate product = GetTemplate(drop.ProductId) as VOProductTemplate;

            if (product != null)
            {
                ShowCollectResourceEffectMessage message =
                    new ShowCollectResourceEffectMessage(this, Cell.GetCell(cellX, cellY),
                        product.Size, ProductUtils.GetProductImageSprite(drop.ProductId));
                _bus.Publish(message);
            }

            AddProduct(drop.ProductId, drop.Amount);
           
        }

        public void RemoveProduct(IProductTemplate product, int amount)
        {
            UpdateProduct(product.Id, -amount);
        }

        /// <summary>
        /// Applies a server change set: ProductsNew overwrite counts and ProductsChange add signed
        /// deltas, with one combined message published at the end. A template may appear only once
        /// across both lists, because Dictionary.Add throws on a repeated key.
        /// </summary>
        public void UpdateProducts(ProductsChanged productsChanged)
        {
            var productsChange2 = new Dictionary<IProductTemplate, int>();

            if (productsChanged.ProductsNew != null)
            {
                foreach (ProductNew newProduct in productsChanged.ProductsNew)
                {
                    SetProduct(newProduct.ProductId, newProduct.Count);
                    productsChange2.Add(GetTemplate(newProduct.ProductId), newProduct.Count);
                }
            }

            if (productsChanged.ProductsChange != null)
            {
                foreach (ProductChanged change in productsChanged.ProductsChange)
                {
                    // Passing false avoids a per-product message on top of the combined one.
                    UpdateProduct(change.ProductId, change.Amount, false);
                    productsChange2.Add(GetTemplate(change.ProductId), change.Amount);
                }
            }

            _bus.Publish(new ProductsChangedMessage(this, productsChange2));
        }

        /// <summary>
        /// Removes each amount without per-item events, and removing a product not in stock throws
        /// in UpdateProduct. The combined message lists the amounts as passed in, not negated.
        /// </summary>
        public void RemoveProducts(List<ProductChanged> productsChanged)
        {
            var productsChange2 = new Dictionary<IProductTemplate, int>();

            foreach (ProductChanged change in productsChanged)
            {
                UpdateProduct(change.ProductId, -change.Amount, false);
                productsChange2.Add(GetTemplate(change.ProductId), change.Amount);
            }

            _bus.Publish(new ProductsChangedMessage(this, productsChange2));
        }

        public IEnumerable<IProductTemplate> GetTemplates()
        {
            if (_templates != null)
            {
                return _templates.Cast<IProductTemplate>();
            }

            return null;
        }

        /// <summary>
        /// Matches by bitwise overlap, so a combined category value returns every product sharing
        /// any of its bits. Building a new entry needs _templates to be loaded.
        /// </summary>
        public IEnumerable<int> GetTemplateIdsOfCategory(ProductCategory cat)
        {
            if (_templatesByCategory.ContainsKey(cat))
            {
                return _templatesByCategory[cat];
            }

            List<int> foundProducts = new List<int>();

            foreach (VOProductTemplate product in _templates)
            {
                if ((product.Category & cat) != 0)
                {
                    foundProducts.Add(product.Id);
                }
            }

            _templatesByCategory.Add(cat, foundProducts);
            return foundProducts;
        }

        public IProductTemplate GetTemplateByCardId(int cardId)
        {
            var card = _cardManager.GetCard(cardId);
            int productId = -1;

            // Animal info is checked before plant info. A card with neither, or with a product id
            // of zero or less, yields null.
            if (card.HasCardInfo<AnimalCardInfo>())
            {
                productId = card.GetCardInfo<AnimalCardInfo>().ProductId;
            }
            else if (card.HasCardInfo<PlantCardInfo>())
            {
                productId = card.GetCardInfo<PlantCardInfo>().ProductId;
            }

            return productId > 0 ? GetTemplate(productId) : null;
        }

        public IProductTemplate GetTemplate(int templateId)
        {
            if (_templates != null)
            {
                // Linear search over the template array.
                return _templates.FirstOrDefault(t => t.Id == templateId);
            }
            return null;
        }

        public int GetProductCount(int templateId)
        {
            VOUserProduct foundProduct = _warehouseData.UserProducts.FirstOrDefault(p => p.ProductId == templateId);

            if (foundProduct == null)
            {
                return 0;
            }

            return foundProduct.Count;
        }

        /// <summary>
        /// Example: need 5 and hold 2, so the result holds 3 of that product; products held in full
        /// are left out.
        /// </summary>
        public IEnumerable<ProductCount> GetMissingProducts(IEnumerable<ProductCount> neededProducts)
        {
            List<ProductCount> missings = new List<ProductCount>();

            foreach (ProductCount need in neededProducts)
            {
                int count = GetProductCount(need.Product.Id);

                if (count < need.Count)
                {
                    missings.Add(new ProductCount { Product = need.Product, Count = (need.Count - count) });
                }
            }

            return missings;
        }

        public void RefreshWarehouse()
        {
            _service.GetWarehouse();
        }
        #endregion IProductManager implementation

        #region private methods

        /// <summary>
        /// Negative counts are stored as 0 with a warning. A product not yet in stock gets a new
        /// entry with its template attached.
        /// </summary>
        private void SetProduct(int productId, int count)
        {
            if (count < 0)
            {
                count = 0;
                Logger.Log("Tried to set product '" + productId + "' to negative count.", LogLevel.WARN);
            }

            VOUserProduct foundProduct = GetUserProduct(productId);

            if (foundProduct == null)
            {
                foundProduct = new VOUserProduct
                {
                    ProductId = productId,
                    ProductTemplate = GetTemplate(productId)
                };

                _warehouseData.UserProducts.Add(foundProduct);
            }

			foundProduct.Count = count;
		}
        /// <summary>
        /// Adds a signed amount to the current count, or starts at amount for an unknown product;
        /// removing from an unknown product throws. Example: count 3 and amount -5 stores 0 through
        /// SetProduct, yet the published message still carries -5.
        /// </summary>
        private void UpdateProduct(int productId, int amount, bool fireEvent = true)
        {
            VOUserProduct foundProduct = GetUserProduct(productId);

            if (foundProduct == null && amount < 0)
            {
                throw new Exception("Tried to remove '" + amount + "' products with id '" + productId + "' which does not exist");
            }

            SetProduct(productId, foundProduct != null ? foundProduct.Count + amount : amount);

            if (fireEvent)
            {
                _bus.Publish(new ProductsChangedMessage(this, 
                    new Dictionary<IProductTemplate, int>()
                    {
                        {
                            GetTemplate(productId), amount
                        }
                    }));
            }
        }

        private VOUserProduct GetUserProduct(int productId)
        {
            return _warehouseData.UserProducts.FirstOrDefault(p => p.ProductId == productId);
        }

        /// <summary>
        /// Attaches templates only once both templates and warehouse are present. It then publishes
        /// an empty change so listeners refresh.
        /// </summary>
        private void SetTemplatesInWarehouse()
        {
            if (_warehouseData != null
                && _warehouseData.UserProducts != null
                && _templates != null)
            {
                _warehouseData.UserProducts.ForEach(p => { p.ProductTemplate = GetTemplate(p.ProductId); });
                _bus.Publish(new ProductsChangedMessage(this, new Dictionary<IProductTemplate, int>()));
            }
        }

        /// <summary>
        /// Shows the same popup as ShowWarehouseSpaceExceeded, but title and content come from the
        /// located ILocalization service.
        /// </summary>
        public void ShowSpaceExceededPopup(string reason)
        {
            ILocalization loc = ServiceLocator.Instance.GetService<ILocalization>();

            switch (reason)
            {
                case COLLECTION_FAILURE_WAREHOUSE_FULL:
                    NotificationConfig config = new NotificationConfig(typeof(StandardNotification),
                        new[] { new NotificationButton("   " + Loca.Get("popup_warehouse_space_exceeded_button") + "   ", OnWarehousePopupButtonClicked, sound: "button_ok") },
                        new StandardNotificationData()
                        {
                            Title = loc.GetString("popup_warehouse_space_exceeded_title"),
                            Content = loc.GetString("popup_warehouse_space_exceeded_warehouse_full"),
                            Icon = "error",
                            ShowInForeignPark = true
    }
                    );

                    _bus.Publish(new ShowPopupMessage(this, config));
                    break;
            }
        }

        /// <summary>
        /// Focuses the camera on the warehouse cell and immediately starts its next possible
        /// upgrade; this relies on a warehouse building existing.
        /// </summary>
        private void OnWarehousePopupButtonClicked(INotification notification)
        {
            BuildingDataProvider warehouse = GetWarehouseBuilding();

            _bus.Publish(new SmoothFocusMessage(warehouse.GetEntity().Spatial.Cell, this));
            VOUpgradeTemplate upgradeTemplate = _upgradeManager.GetNextPossibleUpgradeForBuilding(warehouse);
            _upgradeManager.StartUpgrade(warehouse, upgradeTemplate);
        }

        #endregion

        #region services callbacks

        private void getProducts_OnError(WebError error)
        {
            Logger.Log("[Products]Error during getProducts: " + error.message, LogLevel.ERROR);
        }

        /// <summary>
        /// The cached warehouse is used once and then cleared, so later template responses request
        /// fresh warehouse data from the server.
        /// </summary>
        private void getProducts_OnComplete(VOProductTemplate[] response)
        {
            _templates = response;
            SetTemplatesInWarehouse();

            if (_startDataManager.CachedResponse != null && _startDataManager.CachedResponse.Products_getWarehouse != null)
            {
                getWarehouse_OnComplete(_startDataManager.CachedResponse.Products_getWarehouse);
                _startDataManager.CachedResponse.Products_getWarehouse = null;
            }
            else
            {
                _service.GetWarehouse();
            }
        }

        /// <summary>
        /// Acts only on a successful sale with warehouse data loaded, finding the product through
        /// its attached template. The sold amount is subtracted directly, not through SetProduct,
        /// so it is not clamped at zero. The granted money is credited, and a 'sold' stat action is
        /// published; 'sold' is the name that sellspecific_product tasks count.
        /// </summary>
        public void sellProduct_OnComplete(SellProductResponse response)
        {
            if (response.Success
                && _warehouseData != null
                && _warehouseData.UserProducts != null)
            {
                IUserProduct foundProduct = _warehouseData.UserProducts.FirstOrDefault(each => each.ProductTemplate != null && each.ProductTemplate.Id == response.ProductId);

                if (foundProduct == null)
                {
                    Logger.Log("No product found with id: " + response.ProductId, LogLevel.WARN);
                    return;
                }

                foundProduct.Count -= response.SellAmount;
                _balanceProvider.UpdateBalance(new BalanceChange(response.GrantedMoney, 0));
                _bus.Publish(new ProductsChangedMessage(this, new Dictionary<IProductTemplate, int>()
                {
                    {foundProduct.ProductTemplate, response.SellAmount}
                }));

                _bus.Publish(new UpdateStatActionMessage(this, "sold", foundProduct.ProductTemplate.Id, response.SellAmount));
            }
        }

        private void sellProduct_onError(WebError error)
        {
            Logger.Log("[Products]Error during sellProduct: " + error.message, LogLevel.ERROR);
        }

        private void getWarehouse_OnError(WebError error)
        {
            Logger.Log("[Products]Error during getWarehouse: " + error.message, LogLevel.ERROR);
        }

        /// <summary>
        /// Also reached by RefreshWarehouse replies. Setting IsInitializedSelf here means
        /// initialization completes only once warehouse data is present.
        /// </summary>
        private void getWarehouse_OnComplete(WarehouseData response)
        {
            _warehouseData = response;
            SetTemplatesInWarehouse();
            IsInitializedSelf = true;
        }
        #endregion services callbacks

        #region ITaskHandler
        /// <summary>
        /// param[1] carries the category or product id for the switch cases. 'produce' uses
        /// int.Parse, which throws on a non-number, while the two specific cases throw
        /// InvalidCastException.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask task = null;

            switch (taskType)
            {
                case ("produce"):
                    task = new CountingTask(target, startCount, startProgress, new CollectProductCategoryProgress(_statistics, this, (ProductCategory)int.Parse(param[1])));
                    task.AddTrigger(new StatActionTrigger(_bus, "produced"));
                    break;

                case ("producediversity"):
                    task = new CountingTask(target, startCount, startProgress, new StatActionSetProgress(_statistics, "produced"));
                    task.AddTrigger(new StatActionTrigger(_bus, "produced"));
                    break;

                case ("producespecific"):
                    int productId;

                    if (!int.TryParse(param[1], out productId))
                    {
                        throw new InvalidCastException("Can not parse '" + param[1] + "' to a productId");
                    }

                    task = new CountingTask(target, startCount, startProgress, new StatActionProgress(_statistics, "produced", productId));
                    task.AddTrigger(new StatActionTrigger(_bus, "produced"));
                    break;

                case ("sellspecific_product"):
                    if (!int.TryParse(param[1], out productId))
                    {
                        throw new InvalidCastException("Can not parse '" + param[1] + "' to a productId");
                    }

                    task = new CountingTask(target, startCount, startProgress, new StatActionProgress(_statistics, "sold", productId));
                    task.AddTrigger(new StatActionTrigger(_bus, "sold"));
                    break;
            }

            // A type registered in _taskStats replaces any task built above with one driven by
            // that statistic field and its change trigger.
            if (_taskStats.ContainsKey(taskType))
            {
                var taskStat = _taskStats[taskType];
                task = new CountingTask(target, startCount, startProgress,
                    new StatisticTaskProgress(_statistics, taskStat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_bus, taskStat.StatField));
            }

            return task;
        }

        /// <summary>
        /// This handler supplies no task actions.
        /// </summary>
        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            return null;
        }

        /// <summary>
        /// A failed parse leaves 0. A category of 0 converts to All, and a product id of 0 goes to
        /// the icon provider unchanged.
        /// </summary>
        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            switch (taskType)
            {
                case ("produce"):
                    int categoryNumber;
                    int.TryParse(param[1], out categoryNumber);
                    iTask.IconProvider = new ProductTaskIconProvider(ProductUtils.ConvertToCategory(categoryNumber));
                    break;

                case ("producespecific"):
                case ("sellspecific_product"):
                    int productId;
                    int.TryParse(param[1], out productId);
                    iTask.IconProvider = new ProductTaskIconProvider(productId);
                    break;

                case ("producediversity"):
                    iTask.IconProvider = new ProductTaskIconProvider();
                    break;
            }
        }

        /// <summary>
        /// Initializes the _taskStats fields with all the stats that should not create a specific "instance".
        /// </summary>
        private void InitTaskStats()
        {
            _taskStats = (new ITaskStat[] {
                new TaskStat("collect", "productions_collected")
            }).ToDictionary(each => each.TaskType);
        }

        /// <summary>
        /// The first stat registered for a task type wins; later ones with the same type are
        /// ignored.
        /// </summary>
        public void AddTaskStat(ITaskStat stat)
        {
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }


        #endregion
    }
}
