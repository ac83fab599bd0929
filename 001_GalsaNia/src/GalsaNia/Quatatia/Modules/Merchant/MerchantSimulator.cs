/*
 * Keeps merchant entities in the park in step with the merchant task manager's list of active
 * tasks. The simulator registers itself as a park simulation listener, so UpdateSimulation is
 * called each update. That method spawns one merchant for each task that has no entity and removes
 * entities whose task is no longer active. Park messages turn spawning on and the deinitialize
 * message turns it off, through the _parkReady flag. Merchants stand on a small pool of free cells
 * that are handed out on spawn and returned on despawn.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galsania.Quatatia.Modules.Merchant
{
	public class MerchantSimulator : ISimulationListener
	{
		private MerchantFactory _merchantFactory;
		private List<GameEntity> _merchantEntities = new List<GameEntity>();

		private bool _parkReady;
		private IMessageBus _messageBus;
		private readonly IInstanceManager _instanceManager;
		private Random _random = new Random();
		private IMerchantTaskManager _merchantManager;
		/// <summary>
		/// Links each task slot to the merchant entity that shows it. Its count is compared with
		/// the active task count to decide whether to reconcile.
		/// </summary>
		private Dictionary<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot, GameEntity> _visualSlots;
		/// <summary>
		/// These are the free cells. SpawnMerchant takes the first one, and a despawned merchant's
		/// cell goes back on the end, so at most five merchants get their own cell.
		/// </summary>
		private List<Cell> _merchantCells = new List<Cell> {Cell.GetCell(5, -4),Cell.GetCell(5, -2),Cell.GetCell(9, -1), Cell.GetCell(9, -4), Cell.GetCell(13,-2)};

		public MerchantSimulator(IMessageBus messageBus,IInstanceManager instanceManager,ParkSimulator parkSimulator,MerchantFactory merchantFactory,IMerchantTaskManager merchantManager)
		{
			_messageBus = messageBus;
			_instanceManager = instanceManager;
			parkSimulator.RegisterSimulationListener(this);

			_merchantFactory = merchantFactory;
			_merchantManager = merchantManager;
			_visualSlots = new Dictionary<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot, GameEntity>();
			_messageBus.Subscribe<ParkMessage>(OnParkMessage);
			_messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeMessage);
		}

		private void OnParkMessage(ParkMessage message)
		{
			// Any park message turns spawning on. Until then SpawnMerchant and DeSpawnMerchant do
			// nothing.
			_parkReady = true;
		}

		private void OnDeInitializeMessage(DeInitializeApplicationMessage message)
		{
			// The flag is cleared before despawning, so each DeSpawnMerchant call returns at once.
			// The dictionary and entity list are then emptied only by the Clear calls.
			_parkReady = false;
			DeSpawnAllMerchants();
			_merchantEntities.Clear();
		}

		private void DeSpawnAllMerchants()
		{
			foreach(var kvp in _visualSlots)
			{
				DeSpawnMerchant(kvp);
			}
			_visualSlots.Clear();
		}

		private void DeSpawnMerchant(KeyValuePair<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot,GameEntity> kvp)
		{
			if(!_parkReady)
			{
				return;
			}
			_visualSlots.Remove(kvp.Key);
			_instanceManager.Own.EntityManager.RemoveEntity(kvp.Value);
		}

		private void SpawnMerchant (Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot slot)
		{
			if (!_parkReady)
			{
				return;
			}
			var mercdef = _merchantFactory.CreateEntity("merchant_park");
			_instanceManager.Own.EntityManager.AddEntity(mercdef);
			Cell merchantCell;
			// With the pool empty, for example a sixth active task, the merchant is placed on
			// Cell(0,0) and a warning is logged.
			if (_merchantCells.Count == 0)
			{
				Logger.Log("Not enough cells provided for merchants (current count:" + _visualSlots.Count() + "), using Cell(0,0) instead", LogLevel.Warning);
				merchantCell = Cell.GetCell(0, 0);
			}
			else
			{
				merchantCell = _merchantCells.ElementAt(0);
				_merchantCells.RemoveAt(0);
			}
			mercdef.Spatial.MoveTo(merchantCell);
			mercdef.GetModule<MerchantEntityModule>().Slot = slot;
			_merchantEntities.Add(mercdef);
			_visualSlots.Add(slot, mercdef);
		}


		public void AdvanceSimulation(ParkState state)
		{
		}

		public void UpdateSimulation()
		{
			// Reconciling runs only when the counts differ. For example, 3 active tasks and 2
			// shown merchants gives one entry in SpawnList.
			if (_merchantManager.GetActiveTaskCount() != _visualSlots.Count)
			{
				var activetasks = _merchantManager.GetActiveTasks();
				List<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot> SpawnList = new List<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot>();
				List<KeyValuePair<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot, GameEntity>> DeSpawnlist = new List<KeyValuePair<Galsania.Quatatia.Modules.Merchant.ValueObjects.VOMerchantTaskSlot, GameEntity>>();
				foreach (var kvp in _visualSlots)
				{
					if (!activetasks.Contains(kvp.Key))
					{
						DeSpawnlist.Add(kvp);
					}
				}
				foreach (var task in activetasks)
				{
					if (!_visualSlots.Keys.Contains(task))
					{
						SpawnList.Add(task);
					}
				}
				// The slot is unset on the entity and its cell is returned to the pool before the
				// entity is removed. Both steps happen only when the entity has a
				// MerchantEntityModule.
				foreach (var kvp in DeSpawnlist)
				{
					if(kvp.Value.GetModule<MerchantEntityModule>() != null)
					{
						kvp.Value.GetModule<MerchantEntityModule>().Slot = null;
						_merchantCells.Add(kvp.Value.Spatial.Cell);
					}
					DeSpawnMerchant(kvp);
				}
				foreach (var slot in SpawnList)
				{
					SpawnMerchant(slot);
				}
			}
		}
	}
}
