/*
 * Keeps the client's copy of product conversions (recipes) and of the production slots in
 * buildings, and starts, speeds up and collects production through server calls. InitializeSelf
 * hooks the handlers for each remote call and then passes the cached start-data conversions to
 * getProductConversions_OnComplete. That handler resolves product templates and, on first load,
 * chains into getProductionSlots_OnComplete, which links slots to conversions, hands them to
 * building modules and sets IsInitializedSelf. After that, slot data comes from start responses
 * and from per-building queries sent when a production building is built, and every update is
 * merged into the one _productionSlots list. A _waitForServer flag holds back a new start request
 * while one is still waiting for its answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Production.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Production.Payment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VoProductConversion = GalsaNia.Quatatia.WebServices.UpJsonCall<System.Collections.Generic.List<GalsaNia.Quatatia.Modules.Items.Production.VOProductConversion>>;
using VoProductionSlot = GalsaNia.Quatatia.WebServices.UpJsonCall<System.Collections.Generic.List<GalsaNia.Quatatia.Modules.Items.Production.VOProductionSlot>>;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.WebServices;
using Galsania.Quatatia.Modules.StartData;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionManager : InitializableService, IProductionManager
    {
        private readonly ProductionService _productionService;
        private readonly IProductManager _productManager;

        /// <summary>
        /// Null until getProductConversions_OnComplete runs. Lookups by id or template run
        /// FirstOrDefault over this list, and GetProductConversionsForBuilding returns null while
        /// it is unset.
        /// </summary>
        private List<VOProductConversion> _productConversions;

        private IPaymentManager _paymentManager;

		private ICoroutineStarter _coroutineStarter;
        /// <summary>
        /// Replaced as a whole by getProductionSlots_OnComplete. Later updates change entries in
        /// place or append new ones. Building modules receive these same object references through
        /// UpdateEntities, so changes made here are visible to them.
        /// </summary>
        private List<VOProductionSlot> _productionSlots;
        private IInstanceManager _instanceManager;
        private ProductionPaymentService _paymentService;
        private IStatistics _statistics;
        private StartDataManager _startDataManager;

        public ProductionManager(
			IMessageBus bus, 
			ProductionService service, 
			IProductManager productManager,
			ITaskFactory taskFactory,
            IStatistics statistic,
            IPaymentManager paymentManager,
            ICoroutineStarter coroutineStarter,
            IInstanceManager instanceManager,
            ProductionPaymentService paymentService,
            StartDataManager startDataManager)
            : base(bus)
        {
            this._startDataManager = startDataManager;
            this._productionService = service;
            this._productManager = productManager;
            this._paymentManager = paymentManager;
			this._coroutineStarter = coroutineStarter;
            this._instanceManager = instanceManager;
            this._paymentService = paymentService;
            this._statistics = statistic;
        }

        public override int PriorityNum
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// The product manager is the only dependency. Conversion setup resolves product templates
        /// through it, and slot logic reads its stock counts.
        /// </summary>
        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                return new[] { _productManager };
            }
        }

        /// <summary>
        /// Unhooks exactly the handlers that InitializeSelf attaches, so the two lists must be
        /// edited together. The bus subscription is not removed here because it is registered
        /// through AddSubscribtionForCleanup.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            this._productionService.getProductConversions.OnComplete -= getProductConversions_OnComplete;
            this._productionService.getProductConversions.OnError -= getProductConversions_OnError;
            this._productionService.getProductionSlotsForBuilding.OnComplete -= getProductionSlotsForBuilding_OnComplete;
            this._productionService.getProductionSlotsForBuilding.OnError -= getProductionSlotsForBuilding_OnError;
            this._productionService.getProductionSlots.OnComplete -= getProductionSlots_OnComplete;
            this._productionService.getProductionSlots.OnError -= getProductionSlots_OnError;
            this._productionService.startProduction.OnComplete -= startProduction_OnComplete;
            this._productionService.startProduction.OnError -= startProduction_OnError;
            this._productionService.collectProducts.OnComplete -= collectProducts_OnComplete;
            this._productionService.collectProducts.OnError -= collectProducts_OnError;
        }

        protected override void InitializeSelf()
        {
            this._productionService.getProductConversions.OnComplete += getProductConversions_OnComplete;
            this._productionService.getProductConversions.OnError += getProductConversions_OnError;
            this._productionService.getProductionSlotsForBuilding.OnComplete += getProductionSlotsForBuilding_OnComplete;
            this._productionService.getProductionSlotsForBuilding.OnError += getProductionSlotsForBuilding_OnError;
            this._productionService.getProductionSlots.OnComplete += getProductionSlots_OnComplete;
            this._productionService.getProductionSlots.OnError += getProductionSlots_OnError;
            this._productionService.startProduction.OnComplete += startProduction_OnComplete;
            this._productionService.startProduction.OnError += startProduction_OnError;
            this._productionService.collectProducts.OnComplete += collectProducts_OnComplete;
            this._productionService.collectProducts.OnError += collectProducts_OnError;
            // Built-building messages trigger a slot fetch for that building. OnEntitiesAdded
            // ignores them until initialization is done.
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityBuiltMessage>(OnEntitiesAdded));

            // Seeds the conversions from cached start data instead of sending a request. Because
            // the call chains into the cached slot load, which sets IsInitializedSelf, the whole
            // setup finishes inside this call.
            getProductConversions_OnComplete(_startDataManager.CachedResponse.Production_getProductConversions);
        }


        #region Public API

        /// <summary>
        /// Filters on the building template id, not the instance id. It returns null rather than an
        /// empty sequence when the conversions are not loaded yet.
        /// </summary>
        public IEnumerable<IProductConversion> GetProductConversionsForBuilding(int buildingTemplateId)
        {
			return (_productConversions != null) ? _productConversions.Where(c => c.BuildingId == buildingTemplateId).Cast<IProductConversion>() : null;
        }

        public IProductConversion GetConversion(int productConversionId)
        {
            return _productConversions.FirstOrDefault(c => c.Id == productConversionId);
        }

        /// <summary>
        /// Matches on the id of the conversion's result product. If several conversions make the
        /// same product, the first one in the list wins.
        /// </summary>
        public IProductConversion GetConversion(IProductTemplate template)
        {
            return _productConversions.FirstOrDefault(c => c.ProductResult.Product.Id == template.Id);
        }

        private VOProductionSlot GetProductionSlot(int id)
        {
            return _productionSlots.FirstOrDefault(slot => slot.Id == id);
        }

        /// <summary>
        /// Slots are keyed by building instance id. The result is a lazy query over the live list,
        /// so later changes to the list show up when it is enumerated. It returns null before the
        /// slots are loaded.
        /// </summary>
        public IEnumerable<VOProductionSlot> GetProductionSlotsForBuilding(int buildingInstanceId)
        {
            if (_productionSlots != null)
            {
                return _productionSlots.Where(each => each.BuildingInstanceId == buildingInstanceId);
            }
            return null;
        }

        /// <summary>
        /// Adds every source template of every conversion that yields the given product. Duplicates
        /// are kept: if two recipes both make planks from wood, wood appears twice.
        /// </summary>
        public IEnumerable<IProductTemplate> GetSourcesForProduct(IProductTemplate template)
        {
            List<IProductTemplate> templates = new List<IProductTemplate>();
            foreach (VOProductConversion conversion in _productConversions)
            {
                if (conversion.Result.Product.Id == template.Id)
                {
                    foreach (VOProductConversionEntry voProductConversionEntry in conversion.Sources)
                    {
                        templates.Add(voProductConversionEntry.Product);
                    }
                }
            }
            return templates;
        }

        /// <summary>
        /// The inverse lookup: for each source entry that matches the template, the result of its
        /// conversion is added. A conversion that lists the product in two entries therefore adds
        /// its result twice.
        /// </summary>
        public IEnumerable<IProductTemplate> GetResultsForProduct(IProductTemplate template)
        {
            List<IProductTemplate> templates = new List<IProductTemplate>();
            foreach (VOProductConversion conversion in _productConversions)
            {
                foreach (VOProductConversionEntry voProductConversionEntry in conversion.Sources)
                {
                    if (voProductConversionEntry.Product.Id == template.Id)
                    {
                        templates.Add(conversion.Result.Product);
                    }
                }
            }
            return templates;
        }

        /// <summary>
        /// UpdateProductionSlot is called with addIfNotExists left true, so it always returns a
        /// slot and the list has no null entries. Only the updated slots are passed to
        /// UpdateEntities, so a building's module gets just those slots rather than all of its
        /// slots.
        /// </summary>
        public void UpdateProductionSlots(List<JToken> slots)
        {
            List<VOProductionSlot> updatedSlots = new List<VOProductionSlot>();
            foreach (JToken slot in slots)
            {
                updatedSlots.Add(UpdateProductionSlot(slot));
            }
            if (updatedSlots.Count > 0)
            {
                UpdateEntities(updatedSlots); //only update buildings that have slots
            }
        }

        /// <summary>
        /// Scales each source by the requested quantity. For example, an entry needing 3 iron with
        /// quantity 4 asks the product manager for 12 iron, and the product manager works out the
        /// shortfall.
        /// </summary>
        public IEnumerable<ProductCount> GetMissingProducts(IProductConversion conversion, int quantity = 1)
        {
            List<ProductCount> sources = new List<ProductCount>();
            
            foreach (IProductConversionEntry entry in conversion.ProductSources)
            {
                sources.Add(new ProductCount {Product = entry.Product, Count = entry.Quantity * quantity});
            }
            return _productManager.GetMissingProducts(sources);
        }

        /// <summary>
        /// Takes the minimum over all source entries of floor(stock / amount needed per unit). For
        /// example, 10 wood at 3 per unit gives 3, and 5 stone at 2 per unit gives 2, so the result
        /// is 2. The value -1 marks that no entry has been seen yet, so a conversion with no
        /// sources returns 0.
        /// </summary>
        public int GetMaxPossibleAmount(IProductConversion conversion)
        {
            int maxAmount = -1;

            foreach (var entry in conversion.ProductSources)
            {
                int possibleForEntry = (int)Math.Floor(_productManager.GetProductCount(entry.Product.Id) / (float)entry.Quantity);
                if (maxAmount == -1)
                {
                    maxAmount = possibleForEntry;
                }
                else
                {
                    maxAmount = Math.Min(maxAmount, possibleForEntry);
                }
            }

            return maxAmount != -1 ? maxAmount : 0;
        }
        
        /// <summary>
        /// The quantity is clamped to what the current stock allows. The request is dropped without
        /// notice if one is already pending or if the clamped quantity is 0. The answer arrives in
        /// startProduction_OnComplete or startProduction_OnError, and both clear _waitForServer.
        /// </summary>
        public void StartProduction(IProductionSlot slot, IProductConversion conversion, int quantity)
        {
            int canBuildAmount = GetMaxPossibleAmount(conversion);

            if (quantity > canBuildAmount)
            {
                quantity = canBuildAmount;
            }

            if (_waitForServer == false && quantity > 0 )
            {
                _productionService.StartProduction(slot.Id, conversion.Id, quantity);
                _waitForServer = true;
            }
        }

        /// <summary>
        /// Acts only on a running slot that has time left and is not waiting for the server. The
        /// price comes from the "finish_production_fee" buy option passed through the slot's
        /// GetAcceleratePrice, and the payment manager runs the request with the production payment
        /// service.
        /// </summary>
        public void AccelerateProduction(IProductionSlot slot)
        {
            if (slot.CompletionTime != null && slot.CompletionTime.GetRemainingSeconds() > 0 && !slot.WaitForServer)
            {
                IPrice selectedOption = _paymentManager.GetBuyOption("finish_production_fee");
                var request = new BuyFinishProductionRequest(slot.GetAcceleratePrice(selectedOption), slot, _paymentService, string.Empty);

                _paymentManager.ExecuteRequest(request);
            }
        }

        /// <summary>
        /// Nothing happens without a conversion or without enough warehouse space for result
        /// quantity × slot quantity (for example, 2 × 5 = 10). Clearing CompletionTime and showing
        /// the XP effect happen before the server answers. collectProducts_OnComplete does the rest
        /// of the slot reset on success.
        /// </summary>
        public void CollectProducts(IProductionSlot slot, BuildingDataProvider building)
        {
            if (slot.ProductConversion == null) return;

            int resultssAmount = slot.ProductConversion.ProductResult.Quantity * slot.Quantity;
            if (_productManager.HasWarehouseSpace(resultssAmount))
            {
                slot.CompletionTime = null;

                if (slot.ProductConversion.FinishXp > 0)
                {
                    _bus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.XpGainEffect) {Amount = slot.ProductConversion.FinishXp * slot.Quantity, GameCell = building.Owner.Spatial.Cell});
                }

                _productionService.CollectProducts(slot.Id);
                
            }
        }

        #endregion

        #region ProductionSlotHandling

        /// <summary>
        /// The token is first read into a temporary object only to get its Id. A known slot is then
        /// filled in place, which keeps the references held by building modules valid, and its
        /// conversion is resolved again from the id. An unknown slot is appended. Null is returned
        /// only when the slot is unknown and addIfNotExists is false. _productionSlots must already
        /// be loaded.
        /// </summary>
        private VOProductionSlot UpdateProductionSlot(JToken slot, bool addIfNotExists = true)
        {
            VOProductionSlot updatedSlot = new VOProductionSlot();
            RemoteServices.Converter.PopulateObject(updatedSlot, slot.ToString(Newtonsoft.Json.Formatting.None));
            var existingSlot = GetProductionSlot(updatedSlot.Id);

            if (existingSlot != null)
            {
                RemoteServices.Converter.PopulateObject(existingSlot, slot.ToString(Newtonsoft.Json.Formatting.None));
				// A conversion id with no matching entry in _productConversions leaves
				// ProductConversion null.
				existingSlot.ProductConversion = (existingSlot.ProductConversionId == null ) ? null : GetConversion((int)existingSlot.ProductConversionId);
                return existingSlot;
            }
            if (addIfNotExists)
            {
				updatedSlot.ProductConversion = (updatedSlot.ProductConversionId == null ) ? null : GetConversion((int)updatedSlot.ProductConversionId);
                _productionSlots.Add(updatedSlot);
                return updatedSlot;
            }
            return null;

        }

        #endregion

        #region Event Handling
        /// <summary>
        /// Missing_Amount gets a popup about missing wares. Every other reason, including Unknown
        /// from a transport error, gets the generic error popup.
        /// </summary>
        private void OnProductionStartFailed(StartProductionErrorReason reason)
        {
            switch (reason)
            {
                case StartProductionErrorReason.Missing_Amount:
                    _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Services.Loca.Get("error_production_wares"), Services.Loca.Get("error_production_headline"), "error", null));
                    break;
                default:
                    _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Services.Loca.Get("error_production_other"), Services.Loca.Get("general_error"), "error", null));
                    break;
            }
            
        }
        #region getProductionConversions
        private void getProductConversions_OnError(WebError obj)
        {
            Logger.Log("[Production]Error during getProductConversions: " + obj.message, LogLevel.ERROR);
        }

        /// <summary>
        /// Replaces the catalogue and fills each source's and result's Product from its ProductId.
        /// The chained slot load has to come after this step, because linking slots calls
        /// GetConversion on _productConversions.
        /// </summary>
        void getProductConversions_OnComplete(List<VOProductConversion> response)
        {
            _productConversions = response;
            _productConversions.ForEach(c =>
            {
                c.Sources.ForEach(entry => entry.Product = _productManager.GetTemplate(entry.ProductId));
                c.Result.Product = _productManager.GetTemplate(c.Result.ProductId);
            });

            if (!IsInitialized)
            {
                getProductionSlots_OnComplete(this._startDataManager.CachedResponse.Production_getProductionSlots);
            }
        }
        #endregion

        #region GetProductionSlots

        /// <summary>
        /// The response list itself becomes _productionSlots. Each slot is linked to its
        /// conversion, or to null when it has no conversion id, before being pushed to the building
        /// modules. The initialized flag is set only on the first load.
        /// </summary>
        private void getProductionSlots_OnComplete(List<VOProductionSlot> response)
        {
            _productionSlots = response;
            response.ForEach(slot => slot.ProductConversion = slot.ProductConversionId != null ? this.GetConversion((int)slot.ProductConversionId) : null);
            UpdateEntities(_productionSlots);
            if (!this.IsInitialized) this.IsInitializedSelf = true;
        }

        /// <summary>
        /// Goes through every own building that has a ProductionEntityModule and matches slots
        /// where BuildingInstanceId equals the building's BuildingDataProvider Id. Buildings with
        /// no matching slots are skipped, so their modules keep the slots they had before.
        /// </summary>
        private void UpdateEntities(IEnumerable<VOProductionSlot> slots)
        {
            IEnumerable<GameEntity> buildings = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
            foreach (var building in buildings)
            {
                ProductionEntityModule module = building.GetModule<ProductionEntityModule>();
                if (module != null)
                {
                    int buildingId = building.GetModule<BuildingDataProvider>().Id;
                    var buildingSlots = slots.Where(slot => slot.BuildingInstanceId == buildingId).Cast<IProductionSlot>();
                    if (buildingSlots.Count() > 0) module.SetProductionSlots(buildingSlots);
                }
            }
        }

        private void getProductionSlots_OnError(WebError error)
        {
            Logger.Log("[Production]Error during getProductionSlots: " + error.message, LogLevel.ERROR);
        }
        #endregion

        #region GetProductionSlotsForBuilding
        private void getProductionSlotsForBuilding_OnError(WebError obj)
        {
            Logger.Log("[Production]Error during getProductionSlotsForBuilding: " + obj.message, LogLevel.ERROR);
        }
        private void getProductionSlotsForBuilding_OnComplete(List<JToken> response)
        {
            UpdateProductionSlots(response);
        }
        #endregion
        /// <summary>
        /// Only production-type buildings trigger a fetch. The answer reaches
        /// getProductionSlotsForBuilding_OnComplete, which merges the new building's slots into the
        /// list and into its module.
        /// </summary>
        private void OnEntitiesAdded(GameEntityBuiltMessage msg)
        {
            if (!IsInitialized) return;

            BuildingDataProvider tempBuilding = msg.GameEntity.GetModule<BuildingDataProvider>();
            if (tempBuilding != null && tempBuilding.BuildingType == BuildingType.PRODUCTION)
            {
                _productionService.GetProductionSlotsForBuilding(tempBuilding.Id);
            }
        }

        /// <summary>
        /// Set by StartProduction when a request is sent. Cleared on both the success and the error
        /// path of startProduction.
        /// </summary>
        private bool _waitForServer = false;
        
        private void startProduction_OnError(WebError error)
        {
            OnProductionStartFailed(StartProductionErrorReason.Unknown);
            _waitForServer = false;
        }

        /// <summary>
        /// On success, the returned slot is merged into the existing instance, the product changes
        /// from the response are applied, and the merged slot is published. On failure, the
        /// server's reason picks the popup. The flag is cleared on both paths so that further
        /// starts are possible.
        /// </summary>
        private void startProduction_OnComplete(StartProductionResponse response)
        {
            if (response.Success)
            {
                VOProductionSlot contextSlot = UpdateProductionSlot(response.Slot);
                _productManager.UpdateProducts(response.Products);
                _bus.Publish<ProductionStartedMessage>(new ProductionStartedMessage(this, contextSlot));
            }
            else
            {
                OnProductionStartFailed(response.Reason);
            }
            _waitForServer = false;
        }

        private void collectProducts_OnError(WebError obj)
        {
        }

        /// <summary>
        /// Applies the dropped products, then finds the slot and its own building to place the
        /// collect effect. Several drops are summed: amounts 3 and 4 show 7.
        /// </summary>
        private void collectProducts_OnComplete(CollectProductsResponse response)
        {
            if (response.Success)
            {
                if (response.DroppedProducts != null) _productManager.UpdateProducts(new ProductsChanged { ProductsChange = response.DroppedProducts });

                VOProductionSlot slot = GetProductionSlot(response.SlotId);

                GameEntity building = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).FirstOrDefault(each => each.GetModule<BuildingDataProvider>().Id == slot.BuildingInstanceId);

                int droppedAmount = response.DroppedProducts != null ? response.DroppedProducts.Sum(each => each.Amount) : 0;
                ShowCollectResourceEffectMessage effectMessage = new ShowCollectResourceEffectMessage(this, Cell.GetCell(building.Spatial.Cell.X, building.Spatial.Cell.Y), droppedAmount, ProductUtils.GetProductImageSprite(slot.ProductConversion.ProductResult.Product.Id));
                _bus.Publish<ShowCollectResourceEffectMessage>(effectMessage);

                // The statistics and the result sprite read slot.ProductConversion, so they must
                // run before it is cleared below. For example, quantity 5 × result quantity 2
                // records 10 produced.
                this._statistics.IncrementStat("productions_collected", 1);
                _bus.Publish<UpdateStatActionMessage>(new UpdateStatActionMessage(this, "produced", slot.ProductConversion.ProductResult.Product.Id, slot.Quantity * slot.ProductConversion.ProductResult.Quantity));

                // Resets the slot to empty in place, so modules holding the same instance see it
                // empty before ProductionCollectedMessage goes out.
                slot.Quantity = 0;
                slot.ProductConversion = null;
                slot.ProductConversionId = null;
                slot.CompletionTime = null;
                _bus.Publish<ProductionCollectedMessage>(new ProductionCollectedMessage(this, slot));
            }
        }
        #endregion
    }
}
