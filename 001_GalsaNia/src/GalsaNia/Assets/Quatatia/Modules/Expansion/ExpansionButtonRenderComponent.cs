/*
 * Places clickable expansion buttons along the south-west and south-east edges of the player's own
 * park. A click becomes either a paid expansion request or an explanatory popup. Awake gets
 * services from the service locator, subscribes to park messages on the bus, and loads one button
 * prefab for each entry in Directions. Park and resize messages destroy the live button instances
 * and build a new set from the own park's size. A park-switch message only shows or hides the
 * existing instances.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Park.Messages;
using System;

namespace GalsaNia.Assets.Quatatia.Modules.Expansion
{
	public class ExpansionButtonRenderComponent : MonoBehaviour
	{
		/// <summary>
		/// Prefix for buy-option identifiers; the expansion count is appended, so a count of 3
		/// gives "expand_park_fee3" and "expand_park_fee3_free".
		/// </summary>
		public const string EXPAND_PARK_FEE_BASEIDENTIFIER = "expand_park_fee";
		const int _start = 0x4;
		const int _stepSize = 0x8;
		/// <summary>
		/// Direction keys used to look up prefabs, so Directions must contain both of them or
		/// Instantiate lookups throw KeyNotFoundException.
		/// </summary>
		const string _southWest = "SW";
		const string _southEast = "SE";

		IMessageBus _bus;
		IInstanceManager _instanceManager;
		IPaymentManager _payment;
		IStatistics _statistics;
		ITutorialManager _tutorial;
		IUserLevelProvider _userLevelProvider;

		//VOPark _parkData updates on ParkMessages and ParkResizeMessages
		VOPark _parkData;
		/// <summary>
		/// Prefab for each direction string, filled once in LoadButtons; the value is null when no
		/// GameObject asset exists at the built path.
		/// </summary>
		Dictionary<string, GameObject> _buttons;
		/// <summary>
		/// Live button instances; replaced by a new list on every rebuild.
		/// </summary>
		List<GameObject> _buttonInstances;

		/// <summary>
		/// Prefab name suffixes, set before Awake; a duplicate entry makes Dictionary.Add throw.
		/// </summary>
		public List<string> Directions;

		/// <summary>
		/// Services must be resolved before subscribing, since RegisterEvents uses _bus;
		/// LoadButtons also creates _buttonInstances so OnParkSwitched can iterate it before any
		/// rebuild.
		/// </summary>
		void Awake ()
		{
			RegisterServices();
			RegisterEvents();
			LoadButtons();
		}

		private void RegisterServices ()
		{
			var serviceLocator = ServiceLocator.Instance;
			_bus = serviceLocator.GetService<IMessageBus>();
			_instanceManager = serviceLocator.GetService<IInstanceManager>();
			_payment = serviceLocator.GetService<IPaymentManager>();
			_statistics = serviceLocator.GetService<IStatistics>();
			_tutorial = serviceLocator.GetService<ITutorialManager>();
			_userLevelProvider = serviceLocator.GetService<IUserLevelProvider>();
		}

		private void RegisterEvents ()
		{
			_bus.Subscribe<ParkMessage>(OnParkReceived);
			_bus.Subscribe<ParkResizeMessage>(OnParkResized);
			_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
		}

		private void LoadButtons ()
		{
			_buttons = new Dictionary<string, GameObject>();
			foreach (var directionString in Directions)
			{
				// For "SW" this loads "Prefabs/UI/ExpandButtons/ButtonExpandSW".
				GameObject target = Resources.Load ("Prefabs/UI/ExpandButtons/ButtonExpand" + directionString) as GameObject;
				_buttons.Add (directionString, target);
			}

			_buttonInstances = new List<GameObject>();
		}

		/// <summary>
		/// Only toggles visibility: buttons stay hidden while a park other than the own one is
		/// shown, and nothing is rebuilt.
		/// </summary>
		void OnParkSwitched (ParkSwitchedMessage m)
		{
			foreach(var button in _buttonInstances)
			{
				button.SetActive(m.IsOwn);
			}
		}

		/// <summary>
		/// Remove own expansion buttons and readd them.
		/// </summary>
		/// <param name="message">ParkResizeMessage</param>
		void OnParkResized (ParkResizeMessage message)
		{
			RemoveButtons (); //remove old before update parkdata
			// Unlike OnParkReceived there is no check on the current instance; CreateButtons reads
			// the own park in either case.
			CreateButtons();
		}

		/// <summary>
		/// Remove own expansion buttons and readd them.
		/// </summary>
		/// <param name="message">ParkMessage</param>
		void OnParkReceived(ParkMessage message)
		{
			if(_instanceManager.Current != _instanceManager.Own)
			{
				return; //Dont create buttons on visit park
			}

			RemoveButtons ();
			CreateButtons ();
		}

		private void RemoveButtons ()
		{
			if(_buttonInstances != null)
			{
				foreach (var button in _buttonInstances)
				{
					Destroy (button); //remove old expansion buttons
				}
			}
			// A fresh list keeps destroyed buttons out of later OnParkSwitched loops and rebuilds.
			_buttonInstances = new List<GameObject>();
		}

		private void CreateButtons ()
		{
			// Always the own park, even when a visited park is current; CanExpand later reads this
			// cached value.
			_parkData = _instanceManager.Own.ParkManager.ParkData;

			// Integer division drops partial expansions. A park at base size gets 2 buttons per
			// edge, and one two expansions wider gets 4 on the south-west edge.
			var southWestCount = ((_parkData.cell_width - VOPark.PARK_BASE_WIDTH) / VOPark.PARK_EXPANSION_SIZE) + 2;
			var southEastCount = ((_parkData.cell_height - VOPark.PARK_BASE_HEIGHT) / VOPark.PARK_EXPANSION_SIZE) + 2;

			for (int i = 0; i < southWestCount; i++) 
			{
				// With an expansion size of s, x runs 4, 4+s, 4+2s, and so on, while the row sits
				// at -cell_height.
				AddExpansionbutton (4 + (i * VOPark.PARK_EXPANSION_SIZE), -_parkData.cell_height, _southWest);
			}

			for (int i = 0; i < southEastCount; i++) 
			{
				// Mirror of the south-west row: x stays at cell_width and the negated offset runs
				// down the other edge.
				AddExpansionbutton (_parkData.cell_width, -(4 + (i * VOPark.PARK_EXPANSION_SIZE)), _southEast);
			}
		}


		void AddExpansionbutton (float x, float y, string direction)
		{
			GameObject btn = Instantiate (_buttons[direction]) as GameObject;

			Button myButton;
			myButton = btn.GetComponent < Button >();
			// The lambda captures this button's direction and coordinates, so each click reports
			// its own values.
			myButton.onClick.AddListener(() => OnExpand(direction, x, y));

			btn.transform.position = new Vector3( x, 0, y  );
			// With worldPositionStays false the values set above become local to this component's
			// transform.
			btn.transform.SetParent(transform, false);
			_buttonInstances.Add(btn);
		}

		/// <summary>
		/// Passes the own park's current Expansions count, which selects the buy-option identifier.
		/// </summary>
		public void OnExpand(string direction, float x, float y)
		{
			if(CanExpand(direction))
			{
				ExpandBuildingZone(direction, _instanceManager.Own.ParkManager.ParkData.Expansions);
			}
			else
			{ 
				ShowPopup(x, y);
			}
		}

		/// <summary>
		/// Below level 5 every direction is refused. From level 5, south-east compares the
		/// expansions made so far, derived from cell_width, with MAX_EXPANSION_COUNT_SE. South-west
		/// derives them from cell_height and compares with MAX_EXPANSION_COUNT_SW. Any other
		/// direction string returns false.
		/// </summary>
		private bool CanExpand(string direction)
		{
			int level = _userLevelProvider.Level.Level;

			if(level >= 5)
			{
				if(direction == _southEast) return (_parkData.cell_width - VOPark.PARK_BASE_WIDTH)/VOPark.PARK_EXPANSION_SIZE < VOPark.MAX_EXPANSION_COUNT_SE;
				if(direction == _southWest) return (_parkData.cell_height - VOPark.PARK_BASE_HEIGHT)/VOPark.PARK_EXPANSION_SIZE < VOPark.MAX_EXPANSION_COUNT_SW;
			}

			return false;
		}

		/// <summary>
		/// Publishes a standard notification with a single OK button and localized title and text.
		/// </summary>
		private void ShowPopup(float x, float y)
		{
			var target = new NotificationConfig(
				typeof(StandardNotification),
				new NotificationButton[]
				{
					new NotificationButton("   " + Loca.Get ("alert_button_ok") + "   ",
						null, true, null, "button_ok")
				},
				new StandardNotificationData
				{
					Title = Loca.Get ("popup_expansion_title"),
					Content = Loca.Get ("popup_expansion_content")
				}
			);

			_bus.Publish(new ShowPopupMessage(this, target));
		}

		private void OnClose(INotification not)
		{
			not.Close();
		}

		private void ExpandBuildingZone (string direction, int expansionCount)
		{
			var list = new List<IPrice>();

			// The paid option and its "_free" variant are both added when present, so the request
			// can receive up to two prices.
			if (_payment.HasBuyOption(EXPAND_PARK_FEE_BASEIDENTIFIER + expansionCount))
			{
				list.Add(_payment.GetBuyOption(EXPAND_PARK_FEE_BASEIDENTIFIER + expansionCount));
			}

			var tutorialOptionIdentifier = EXPAND_PARK_FEE_BASEIDENTIFIER + expansionCount + "_free";
			if (_payment.HasBuyOption(tutorialOptionIdentifier))
			{
				list.Add(_payment.GetBuyOption(tutorialOptionIdentifier));
			}

			// Without any matching buy option, no request is sent and nothing is shown.
			if (list.Count <= 0) return;

			// The direction is lowercased, so "SW" becomes "sw".
			var request = new ExpandBuildingZoneRequest(_instanceManager, _statistics, list, direction.ToLower(), _payment.PaymentService);
			_payment.ExecuteRequest(request);
		}
	}
}
