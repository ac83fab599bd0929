/*
 * Drives a single customer entity's task display. It shows a bubble pin for the customer's current
 * task slot. Clicking the pin opens a task popup whose sell and decline buttons go to
 * ICustomerManager. CustomerManager calls UpdateSimulation after a slot changes, so the pin
 * follows the server state.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Customers
{
	public enum CustomerGender
	{
		Man,
		Woman
	}

    public class CustomerModule : IGameEntityModule, ISimulationListener, IPinActionHandler
	{
		private const string PIN_TYPE_TASK = "customer_task";


		private PinModule _pinModule;
		private CustomerGender _gender;

		private IMessageBus _messageBus;
		private ICustomerManager _customerManager;
		private ITutorialManager _tutorialManager;

		public GameEntity Owner
		{
			get;
			set;
		}

        public ICustomerTaskSlot Slot
        {
            get;
            set;
        }

		public CustomerGender Gender
		{
			get { return _gender; }
		}


		public CustomerModule(IMessageBus bus, PinModule pinModule, CustomerGender gender)
		{
			_messageBus = bus;
			_pinModule = pinModule;
			_gender = gender;

			// Resolved at construction, so these services must be registered before customers are
			// built.
			_customerManager = ServiceLocator.Instance.GetService<ICustomerManager>();
			_tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();

		}

		public void AdvanceSimulation(GalsaNia.Quatatia.Park.Simulation.ParkState state)
		{

		}

		public void UpdateSimulation()
		{
			// With no slot, or a slot without a task, the task pin is removed.
			if (Slot == null || !Slot.HasTask())
				_pinModule.HidePin(PIN_TYPE_TASK);
			else
			{

                // showing pin only if the tutorial is finished
                // this improves the first experience in the park
				if (_tutorialManager.IsTutorialFinished("tutorial_019") && _tutorialManager.IsTutorialFinished("tutorial_018"))
				{
					if (Slot != null && Slot.HasTask())
					{
					

						// A missing product logs a warning and leaves any current pin unchanged.
						if (Slot.Product == null)
						{
							GalsaNia.Core.Utils.Logger.Log("Product in customer module is null!", LogLevel.Warning);
							return;
						}

						string @base;

						// Green when the task can be fulfilled, yellow when Slot.HasSomeProducts
						// is true, and red otherwise.
						if (Slot.MayFulfill())
							@base = "Pins/mind_bubble_green";
						else if (Slot.HasSomeProducts())
							@base = "Pins/mind_bubble_yellow";
						else
							@base = "Pins/mind_bubble_red";

						string iconPath = "product_" + Slot.Product.GameObjectType;

						// Hiding first replaces any existing task pin, so its colour and icon
						// match the latest slot state.
						_pinModule.HidePin(PIN_TYPE_TASK);
					
						_pinModule.ShowPin(new PinConfig (PIN_TYPE_TASK, null, float.PositiveInfinity) {
							PinBase = @base, 
							PrefabId = "Bubble", 
							RemoveOnClick = false, 
							IconPath = iconPath
						});
					}
				}

			}
		}

		public void CommitPinAction(string pinName)
		{
			if (pinName == PIN_TYPE_TASK)
			{

				// The sell button's flag comes from MayFulfill and the decline button's flag from
				// Declinable.
				_messageBus.Publish(new ShowPopupMessage(this, typeof(CustomerTaskNotification), new[]
				{
					new NotificationButton(Loca.Get("alert_button_sell_products"), this.OnSell, Slot.MayFulfill()),
					new NotificationButton(Loca.Get("alert_button_decline_task"), this.OnDecline, Slot.Declinable)
				}, new CustomerTaskNotificationData
				{
					CustomerSlot = Slot,
					ShowInForeignPark = false
				}));
			}
		}

		/// <summary>
		/// Only forwards the slot. The pin updates later, through the manager's completion
		/// callback.
		/// </summary>
		private void OnSell(INotification notification)
		{
			_customerManager.CompleteCustomerTask(Slot);
		}

		private void OnDecline(INotification notification)
		{
			_customerManager.DeclineCustomerTask(Slot);
		}
	}
}
