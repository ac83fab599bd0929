/*
 * Runs a market building's shelves on each simulation tick. It sells stock at a rate taken from
 * the park state, adds the earnings to the building's money, publishes sale and statistics
 * messages, and shows or hides a "shop empty" pin. Shelves come from the market manager when the
 * module is built, and SetShelves can replace them later. AdvanceSimulation, UpdateSimulation,
 * CommitPinAction and the shelf-changed handler all share the _emptySlot flag, which
 * UpdateSimulation turns into pin visibility. Tapping a pin either opens the market window or
 * marks empty shelves again.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Market
{
	public class MarketEntityModule : IGameEntityModule, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler
	{
		/// <summary>
		/// Pin name used both to show or hide the pin and to recognise its tap in CommitPinAction.
		/// </summary>
		private const string SHOP_EMPTY = "shop_empty";

		private BuildingDataProvider _building;
		private PinModule _pinModule;
		private IMessageBus _messageBus;
		private IEnumerable<IMarketShelf> _shelves;
		private MarketManager _market;
		/// <summary>
		/// Whether some shelf counts as empty. UpdateSimulation only ORs into it, so it is cleared
		/// only by the shelf-changed handler, or by AdvanceSimulation assigning false to it.
		/// </summary>
		private bool _emptySlot;

		public IEnumerable<IMarketShelf> Shelves { get { return _shelves; } }
		public GameEntity Owner { get; set; }

		private PinModule PinModule
		{
			// Cached on first use, so Owner must be set and carry a PinModule before the pin is
			// first shown.
			get { return _pinModule ?? (_pinModule = Owner.GetModule<PinModule>()); }
		}

		public MarketEntityModule(IMessageBus messageBus, BuildingDataProvider building)
		{
			_messageBus = messageBus;
			_building = building;
			_messageBus.Subscribe<MarketShelfChangedMessage>(OnMarketShelfChanged);
			_market = ServiceLocator.Instance.GetService<IMarketManager>() as MarketManager;
			// Leaves _shelves null while the manager has not loaded any shelves yet, because
			// GetMarketShelvesForBuilding then returns null.
			UpdateShelves();
		}

		private void UpdateShelves()
		{
			var shelves = _market.GetMarketShelvesForBuilding(_building.Data.id);
			if (shelves != null)
			{
				// The enumerable is deferred, so each loop over Shelves filters the manager's list
				// again and sees the current shelf objects.
				_shelves = shelves.Cast<IMarketShelf>();
			}
		}

		/// <summary>
		/// Called with the park state. It sells from each stocked shelf, carries leftover fractions
		/// of an item over to later ticks, and publishes one aggregate message if anything sold.
		/// </summary>
		public void AdvanceSimulation(ParkState state)
		{
			var hasSelled = false;
			if (Shelves == null)
			{
				return;
			}
			foreach (var shelf in Shelves)
			{
				// Any shelf without product or stock assigns the flag rather than ORing it: true
				// only when a construction module exists and is not under construction.
				if (shelf.Product == null || shelf.Stock == 0)
				{
					var conContModule = Owner.GetModule<ConstructionModule>();
					_emptySlot = conContModule != null && !conContModule.Data.UnderConstruction;
					continue;
				}

				// Calculate how many items are sold based on park state, amount factor of slot, the current stock and the accumulated fraction
				var shelfSellAmount = state.SoldProductsPerMarketShelf * shelf.SellAmountFactor + shelf.SoldFraction;
				// Example: a rate of 2.5, a factor of 1 and a stored fraction of 0.7 give 3.2, so
				// 3 whole items are sold and 0.2 is kept.
				var newFraction = shelfSellAmount - Mathf.FloorToInt(shelfSellAmount);

				// Calculate the new stock of the shelf and the amount of items that could not be sold
				var remainingStockAfterSelling = Mathf.Max(shelf.Stock - Mathf.FloorToInt(shelfSellAmount), 0);
				// Example: with stock 2 and 3 whole items due, the remaining stock is max(-1, 0) =
				// 0 and 2 are sold. That empties the shelf, so the fraction resets to 0.
				var soldStock = shelf.Stock - remainingStockAfterSelling;

				// The fraction is only kept if the shelf isn't empty, thus has enough products to be sold
				shelf.SoldFraction = soldStock >= shelf.Stock ? 0 : newFraction;

				// If nothing has been sold no action has to be done
				if (soldStock == 0)
				{
					continue;
				}
				hasSelled = true;

				shelf.Stock = remainingStockAfterSelling;

				// For every sold product the player receives the corresponding amount of soft currency
				var profit = Mathf.CeilToInt(shelf.Product.SellNormalized * shelf.PriceFactor) * soldStock;
				// Rounding happens per item before multiplying. Example: a SellNormalized of 1.2
				// and a PriceFactor of 2 give 2.4, rounded up to 3, so 2 sold items earn 6.
				_building.Data.money += profit;
				// Statistics are recorded under "sold" with the product id and the number of items
				// sold.
				_messageBus.Publish(new UpdateStatActionMessage(this, "sold", shelf.Product.Id, soldStock));
			}

			if (hasSelled)
			{
				// Published once per tick, and only when at least one shelf sold something.
				_messageBus.Publish(new MarketProductsSoldMessage(this, _building.Id));
			}
		}

		/// <summary>
		/// Once construction is completed, any shelf without product or stock sets the flag. The
		/// pin is then refreshed on every call, whether or not the flag changed.
		/// </summary>
		public void UpdateSimulation()
		{
			var conContModule = Owner.GetModule<ConstructionModule>();
			if (conContModule != null && conContModule.Data.Completed && Shelves != null)
			{
				foreach (var shelf in Shelves)
				{
					_emptySlot |= (shelf.Product == null || shelf.Stock == 0);
				}
			}

			ShowPin(_emptySlot);
		}

		/// <summary>
		/// SHOP_EMPTY opens the market window for this building. "collect" only sets the flag for
		/// empty shelves and never clears it. Any other pin name is ignored.
		/// </summary>
		public void CommitPinAction(string pinName)
		{
			switch (pinName)
			{
				case SHOP_EMPTY:
					_messageBus.Publish(new Navigate(this, typeof(MarketWindow), NavigateAction.Show, WindowMode.FullyModal, new MarketWindowAction(_building), true));
					break;
				case "collect":
					foreach (var shelf in Shelves)
					{
						if (shelf.Stock == 0)
						{
							_emptySlot = true;
						}
					}
					break;
			}
		}

		public IEnumerable<ContextMenuButtonConfig> GetButtons()
		{
			// The building counts as still being built while its "finish" pin is visible, so the
			// market button appears only after that pin is gone.
			var constructing = _building.Data.UnderConstruction || _building.IsPinVisible("finish");
			if (!constructing)
			{
				yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "market", (ContextMenuButton button) =>
				{
					_messageBus.Publish(new Navigate(this, typeof(MarketWindow), NavigateAction.Show, WindowMode.FullyModal, new MarketWindowAction(_building), true));
				}, true, string.Empty, true, -1f, null);
			}
			// The iterator yields at most one button.
			yield break;
		}

		/// <summary>
		/// Called by MarketManager.UpdateEntities with the shelves whose building id matches this
		/// building.
		/// </summary>
		public void SetShelves(IEnumerable<IMarketShelf> shelves)
		{
			_shelves = shelves;
		}

		/// <summary>
		/// Reacts to every shelf-changed message without checking which building it concerns. It
		/// recomputes the flag from this module's own shelves, and only zero stock counts here.
		/// </summary>
		private void OnMarketShelfChanged(MarketShelfChangedMessage message)
		{
			_emptySlot = false;
			if (_building.Data.UnderConstruction)
			{
				_emptySlot = false;
				return;
			}

			if (Shelves != null)
			{
				foreach (var shelf in Shelves)
				{
					if (shelf.Stock == 0)
					{
						_emptySlot = true;
					}
				}
			}
		}

		/// <summary>
		/// Translates the flag into showing or hiding the SHOP_EMPTY pin on the owner's PinModule.
		/// </summary>
		private void ShowPin(bool shelfEmpty)
		{
			if (shelfEmpty)
			{
				PinModule.ShowPin(SHOP_EMPTY);
			}
			else
			{
				PinModule.HidePin(SHOP_EMPTY, null);
			}
		}
	}
}
