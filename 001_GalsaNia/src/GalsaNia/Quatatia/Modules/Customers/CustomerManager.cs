/*
 * Keeps the client's list of customer task slots and connects it to customers, the server and the
 * park simulation. Initialization seeds the list from cached start data and marks the service
 * ready. Each simulation step merges newly generated slots by id. Customers claim free slots
 * through AssignCustomer. Sell and decline requests go to CustomerService, and their completion
 * callbacks merge the returned slot, update products, balance and XP, and refresh the assigned
 * customer's pin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Park;
using Galsania.Quatatia.Modules.StartData;
using Newtonsoft.Json.Linq;
using UnityEngine;
using GalsaNia.Core.Game.Input;
using System.Collections;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class CustomerManager : InitializableService, ICustomerManager, ISimulationListener
    {
        private CustomerService _service;
        private IProductManager _productManager;
        private List<VOCustomerTaskSlot> _taskSlots;
        private ParkSimulator _parkSimulator;
        private IBalanceProvider _balanceProvider;
        private IUserLevelProvider _levelProvider;
        private IStatistics _statistics;
        private StartDataManager _startDataManager;
      

        public CustomerManager(IMessageBus bus, CustomerService service, IProductManager productManager, ParkSimulator parkSimulator, IBalanceProvider balanceProvider, IUserLevelProvider levelProvider, IStatistics statistics, StartDataManager startDataManager) : base(bus)
        {
            _startDataManager = startDataManager;
			_service = service;
            _productManager = productManager;
            _parkSimulator = parkSimulator;
            _balanceProvider = balanceProvider;
            _levelProvider = levelProvider;
            _statistics = statistics;
        }

        public override int PriorityNum
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Each slot's product is resolved from product templates, so the product manager must
        /// initialize first.
        /// </summary>
        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                return new IInitializable[]
                {
                    _productManager
                };
            }
        }

        protected override void DeInitializeSelf()
        {
			_service.getCustomerTaskSlots.OnComplete -= getCustomerTaskSlots_OnComplete;
			_service.getCustomerTaskSlots.OnError -= getCustomerTaskSlots_OnError;
            _service.completeTaskInSlot.OnComplete -= completeTaskInSlot_OnComplete;
            _service.completeTaskInSlot.OnError -= completeTaskInSlot_OnError;

            _service.declineTaskInSlot.OnComplete -= declineTaskInSlot_OnComplete;

            _parkSimulator.DeregisterSimulationListener(this);
        }

        protected override void InitializeSelf()
        {
			_service.getCustomerTaskSlots.OnComplete += getCustomerTaskSlots_OnComplete;
			_service.getCustomerTaskSlots.OnError += getCustomerTaskSlots_OnError;

            _service.completeTaskInSlot.OnComplete += completeTaskInSlot_OnComplete;
            _service.completeTaskInSlot.OnError += completeTaskInSlot_OnError;

            _service.declineTaskInSlot.OnComplete += declineTaskInSlot_OnComplete;

            // Seeding from the start-data cache calls the completion handler directly. That sets
            // _taskSlots and marks this service initialized without a server round trip.
            _parkSimulator.RegisterSimulationListener(this);

            getCustomerTaskSlots_OnComplete(_startDataManager.CachedResponse.Customer_getCustomerTaskSlots);
        }

		/// <summary>
		/// A customer holds at most one slot and gets the first unassigned slot in list order. When
		/// every slot is taken, the customer stays without a slot.
		/// </summary>
		public void AssignCustomer(CustomerModule customer)
		{
			if (customer.Slot != null)
				return;

            // Both sides are linked, so UnassignCustomer can clear them from the customer alone.
            foreach (var slot in _taskSlots)
			{
				if (slot.AssignedCustomer != null)
					continue;
				
				slot.AssignedCustomer = customer;
				customer.Slot = slot;
				break;
			}
		}

        public void UnassignCustomer(CustomerModule customer)
        {
            if (customer.Slot == null)
                return;

            customer.Slot.AssignedCustomer = null;
            customer.Slot = null;
        }

		public IPrice GetSellPrice(ICustomerTaskSlot slot)
		{
			if (!slot.HasTask ())
				return null;

			// Price = ceil(SellNormalized × target × factor). For example, 1.25 × 3 × 1 = 3.75,
			// which rounds up to 4.
			return new VOPrice () {
				Price = Mathf.CeilToInt (slot.Product.SellNormalized * slot.Target.Value * Const.Get ("customer_task_sell_price_factor")),
				Currency = Currency.Default
			};
		}

		public int GetXpReward(ICustomerTaskSlot slot)
		{
			IPrice sellPrice = GetSellPrice(slot);

			if (sellPrice == null)
				return 0;

			// For example, a price of 12 with an xp factor of 0.5 gives 6. A slot with no task
			// gives 0.
			return Mathf.CeilToInt(sellPrice.Price * Const.Get("customer_sell_xp_factor"));
		}

        public void CompleteCustomerTask(ICustomerTaskSlot slot)
        {
			// Only queues the request. Slot, balance and pin change later in
			// completeTaskInSlot_OnComplete, once the server answers.
			_service.CompleteTaskInSlot(slot.Id);
        }

        public void DeclineCustomerTask(ICustomerTaskSlot slot)
        {
            // Only queues the request; the slot changes in declineTaskInSlot_OnComplete.
            _service.DeclineTaskInSlot(slot.Id);
        }

        

        public void AdvanceSimulation(GalsaNia.Quatatia.Park.Simulation.ParkState state)
        {
			if (state.GeneratedCustomerTasks != null)
			{
				// Each generated slot token is merged into the list by its id.
				foreach (var slotToken in state.GeneratedCustomerTasks)
				{
					UpdateSlot(slotToken);
				}
			}

        }

        /// <summary>
        /// Merges a server slot token into the list and appends a new slot for an unknown id. A
        /// known slot is filled in place, so a CustomerModule holding it sees the new data. The
        /// product is then re-resolved from ProductId, or set to null when there is none.
        /// </summary>
        private VOCustomerTaskSlot UpdateSlot(JToken token)
        {
            var id = token.Value<int>("id");
            var slot = GetSlot(id);
            if (slot == null)
            {
                slot = new VOCustomerTaskSlot();
                _taskSlots.Add(slot);
            }
            RemoteServices.Converter.PopulateObject(slot, token.ToString(), true);
            slot.Product = slot.ProductId != null ? _productManager.GetTemplate(slot.ProductId.Value) : null;
            return slot;
        }

        public void UpdateSimulation()
        {
        }

        private VOCustomerTaskSlot GetSlot(int id)
        {
            return _taskSlots.FirstOrDefault(t => t.Id == id);
        }

        #region Service Callbacks
        private void getCustomerTaskSlots_OnError(GalsaNia.Core.WebServices.WebError error)
        {
            
        }

		private void getCustomerTaskSlots_OnComplete(List<VOCustomerTaskSlot> response)
        {
			// ProductId.Value is read only for slots that report a task.
			response.ForEach(t => {
				if (t.HasTask()) 
				{
					t.Product = _productManager.GetTemplate(t.ProductId.Value);
				}
			});
            // Replaces the whole list. The first response also completes initialization.
            _taskSlots = response;
            if (!IsInitialized)
            {
                IsInitializedSelf = true;
            }
        }

		private void completeTaskInSlot_OnError(GalsaNia.Core.WebServices.WebError obj)
        {
        }

		private void completeTaskInSlot_OnComplete(CompleteTaskInSlotResponse response)
		{
			// A failed response changes nothing.
			if (response.Success) {
				_productManager.UpdateProducts (response);
				_balanceProvider.UpdateBalance (response.Balance);
				_levelProvider.GrantedXp(response.GrantedXp);
			
				UpdateSlot (response.Slot);

				var slot = GetSlot(response.SlotId);
			
				// Effects and the pin refresh happen only when a customer is assigned to the slot.
				// The effects appear at that customer's pin cell.
				if (slot.AssignedCustomer != null) {
				    var cell = slot.AssignedCustomer.Owner.GetModule<PinModule>().GetPinCell();

                    // The XP effect shows only when XP was granted. The money effect always shows,
                    // using the response's default balance as its amount.
                    if (response.GrantedXp.XpGranted > 0) _bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = response.GrantedXp.XpGranted, GameCell = cell });
                    _bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect) {Amount = response.Balance.BalanceDefault, GameCell = cell});

                    slot.AssignedCustomer.UpdateSimulation();

				}

				// Statistics are recorded for every successful sale, whether or not a customer is
				// assigned.
				_bus.Publish (new UpdateStatActionMessage (this, "sold", response.ProductId, response.SellAmount));
				_statistics.IncrementStat("customer_tasks_fullfilled", 1);
			}
		}

		private void declineTaskInSlot_OnComplete(DeclineTaskInSlotResponse response)
        {
			if (response.Success) {
				// The slot is merged first, so the pin refresh below reflects the state after the
				// decline.
				var slot = UpdateSlot (response.Slot);

				if (slot.AssignedCustomer != null) {
					slot.AssignedCustomer.UpdateSimulation ();
				}
			}
        }
        #endregion
    }
}
