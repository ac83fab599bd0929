/*
 * Keeps the client-side list of all market shelves and hands each market building its share
 * through MarketEntityModule.SetShelves. During initialization the list is filled from cached
 * start data. Service call events, wired in InitializeSelf and removed in DeInitializeSelf,
 * deliver later updates: a full list replaces the cache, while per-building or single-shelf JSON
 * is merged into existing entries by id. Shelf changes are sent only after a warehouse-space
 * check, and their replies update products, merge the shelf and publish MarketShelfChangedMessage.
 * A newly built market with no shelves triggers a per-building fetch, but only once initialization
 * is done.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Galsania.Quatatia.Modules.StartData;

namespace GalsaNia.Quatatia.Modules.Market
{
	public class MarketManager : InitializableService, IMarketManager
	{
		private MarketService _service;
		/// <summary>
		/// Null until getMarketSlots_OnComplete runs; GetMarketShelvesForBuilding returns null
		/// while it is.
		/// </summary>
		private List<VOMarketShelf> _marketShelves;
		private IProductManager _productManager;
		private IInstanceManager _instanceManager;
		private StartDataManager _startDataManager;

		public MarketManager(IMessageBus bus, MarketService service, IProductManager productManager, IInstanceManager instanceManager, StartDataManager startDataManager) : base(bus)
		{
			_startDataManager = startDataManager;
			_service = service;
			_productManager = productManager;
			_instanceManager = instanceManager;
		}

		public override int PriorityNum
		{
			get
			{
				return 4;
			}
		}

		protected override void DeInitializeSelf()
		{
			_service.getMarketSlots.OnComplete -= getMarketSlots_OnComplete;
			_service.getMarketSlots.OnError -= getMarketSlots_OnError;
			_service.changeMarketShelf.OnComplete -= changeMarketShelf_OnComplete;
			_service.changeMarketShelf.OnError -= changeMarketShelf_OnError;
			_service.getMarketSlotsForBuilding.OnComplete -= getMarketSlotsForBuilding_OnComplete;
			_service.getMarketSlotsForBuilding.OnError -= getMarketSlotsForBuilding_OnError;
		}

		protected override void InitializeSelf()
		{
			_service.getMarketSlots.OnComplete += getMarketSlots_OnComplete;
			_service.getMarketSlots.OnError += getMarketSlots_OnError;
			_service.changeMarketShelf.OnComplete += changeMarketShelf_OnComplete;
			_service.changeMarketShelf.OnError += changeMarketShelf_OnError;
			_service.getMarketSlotsForBuilding.OnComplete += getMarketSlotsForBuilding_OnComplete;
			_service.getMarketSlotsForBuilding.OnError += getMarketSlotsForBuilding_OnError;
			AddSubscribtionForCleanup(_bus.Subscribe<GameEntityBuiltMessage>(OnEntitiesAdded));
			// Calls the completion handler directly with the cached start-data response, so the
			// list is filled and IsInitializedSelf is set before this method returns.
			this.getMarketSlots_OnComplete(_startDataManager.CachedResponse.Market_getMarketSlots);
		}

		/// <summary>
		/// Lowering a shelf's quantity sends the difference back to the warehouse, so room for it
		/// is checked first. Example: stock 10 set to 4 needs space for 6, and if there is none the
		/// request is silently dropped. Raising the quantity skips the check.
		/// </summary>
		public void ChangeMarketShelf(IMarketShelf shelf, IProductTemplate product, int quantity, MarketSellType sellType)
		{
			if (quantity < shelf.Stock && !_productManager.HasWarehouseSpace(shelf.Stock - quantity, true))
			{
				return;
			}
			_service.ChangeMarketShelf(shelf.Id, product.Id, quantity, sellType);
		}

		private void UpdateEntities(IEnumerable<VOMarketShelf> shelves)
		{
			var entities = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
			foreach (var entity in entities)
			{
				var marketModule = entity.GetModule<MarketEntityModule>();
				if (marketModule != null)
				{
					int buildingId = entity.GetModule<BuildingDataProvider>().Id;
					// Deferred filter: both Count() and every later loop over the building's
					// shelves rerun it over the sequence passed in.
					var ownShelves = shelves.Where((VOMarketShelf slot) => slot.BuildingInstanceId == buildingId).Cast<IMarketShelf>();

					// A building with no matching shelf in this batch keeps its previous shelves.
					if (ownShelves.Count() > 0)
					{
						marketModule.SetShelves(ownShelves);
					}
				}
			}
		}

		/// <summary>
		/// Deserializes into a temporary object only to learn its Id. An existing shelf is then
		/// overwritten in place, so entity modules holding that object see the new values, and its
		/// product template is resolved again. An unknown id is appended when addIfNotExists is
		/// true; otherwise null is returned.
		/// </summary>
		private VOMarketShelf UpdateMarketShelf(JToken slot, bool addIfNotExists = true)
		{
			var marketSlot = new VOMarketShelf();
			RemoteServices.Converter.PopulateObject(marketSlot, slot.ToString(Formatting.None), false);
			// Needs _marketShelves to be non-null, so this relies on the initial list having been
			// loaded.
			var foundMarketShelf = GetShelf(marketSlot.Id);
			if (foundMarketShelf != null)
			{
				RemoteServices.Converter.PopulateObject(foundMarketShelf, slot.ToString(Formatting.None), false);
				foundMarketShelf.Product = (foundMarketShelf.ProductId.HasValue) ? _productManager.GetTemplate(foundMarketShelf.ProductId.Value) : null;
				return foundMarketShelf;
			}
			else if (addIfNotExists)
			{
				marketSlot.Product = (marketSlot.ProductId.HasValue) ? _productManager.GetTemplate(marketSlot.ProductId.Value) : null;
				_marketShelves.Add(marketSlot);
				return marketSlot;
			}
			return null;
		}

		public IEnumerable<VOMarketShelf> GetMarketShelvesForBuilding(int buildingInstanceId)
		{
			if (_marketShelves != null)
			{
				return _marketShelves.Where((VOMarketShelf each) => each.BuildingInstanceId == buildingInstanceId);
			}
			return null;
		}

		/// <summary>
		/// Merges each slot. Because addIfNotExists defaults to true, no entry is null, and only
		/// buildings named in these slots get new shelves. An empty list updates nothing.
		/// </summary>
		public void UpdateMarketSlots(List<JToken> slots)
		{
			List<VOMarketShelf> marketSlots = new List<VOMarketShelf>();
			foreach (var slot in slots)
			{
				marketSlots.Add(UpdateMarketShelf(slot));
			}
			if (marketSlots.Count > 0)
			{
				UpdateEntities(marketSlots);
			}
		}

		private void getMarketSlotsForBuilding_OnComplete(List<JToken> response)
		{
			UpdateMarketSlots(response);
		}

		private void getMarketSlotsForBuilding_OnError(WebError obj)
		{
			Logger.Log("Error trying to get market slots: " + obj.message, LogLevel.Error);
		}

		private void getMarketSlots_OnError(WebError obj)
		{
			Logger.Log("Error during getMarketSlots: " + obj.message, LogLevel.Error);
		}

		/// <summary>
		/// Replaces the whole cache with new objects and resolves each product template. Modules
		/// receive new filtered sequences, while sequences made earlier still read the old list.
		/// IsInitializedSelf is set only the first time.
		/// </summary>
		private void getMarketSlots_OnComplete(VOMarketShelf[] response)
		{
			_marketShelves = response.ToList();
			_marketShelves.ForEach((VOMarketShelf s) => s.Product = (s.ProductId.HasValue) ? _productManager.GetTemplate(s.ProductId.Value) : null);
			UpdateEntities(_marketShelves);
			if (!IsInitialized)
			{
				IsInitializedSelf = true;
			}
		}

		private void changeMarketShelf_OnError(WebError error)
		{
			// Any failure is shown to the player as a full warehouse.
			Logger.Log("ChangeMarketShelf error: " + error.message, LogLevel.Debug);
			_productManager.ShowWarehouseSpaceExceeded();
		}

		/// <summary>
		/// Products are updated before the shelf is merged. The published message makes every
		/// MarketEntityModule recompute its empty flag. The warehouse warning appears only when the
		/// call failed and the server reported the overflow.
		/// </summary>
		private void changeMarketShelf_OnComplete(ChangeMarketShelfResponse response)
		{
			_productManager.UpdateProducts(response);
			if (response.MarketShelf != null)
			{
				var marketShelen = UpdateMarketShelf(response.MarketShelf, true);
				_bus.Publish(new MarketShelfChangedMessage(this, marketShelen));
			}
			if (!response.Success && response.WarehouseExceeded)
			{
				_productManager.ShowWarehouseSpaceExceeded();
			}
		}

		private VOMarketShelf GetShelf(int id)
		{
			// Returns the first shelf with that id, or null when none matches.
			return _marketShelves.FirstOrDefault((VOMarketShelf s) => s.Id == id);
		}

		/// <summary>
		/// Skipped before initialization, since the cache may not exist yet. The per-building reply
		/// goes through getMarketSlotsForBuilding_OnComplete into UpdateMarketSlots.
		/// </summary>
		private void OnEntitiesAdded(GameEntityBuiltMessage msg)
		{
			if (!IsInitialized)
			{
				return;
			}
			var building = msg.GameEntity.GetModule<BuildingDataProvider>();
			//Update MarketShelf if not already there
			if (building != null && building.BuildingType == BuildingType.MARKET)
			{
				// Assumes every MARKET building carries a MarketEntityModule.
				if (msg.GameEntity.GetModule<MarketEntityModule>().Shelves == null || msg.GameEntity.GetModule<MarketEntityModule>().Shelves.Count() == 0)
				{
					this._service.GetMarketSlotsForBuilding(building.Id);
				}
			}
		}
	}
}
