/*
 * Shows a context menu for one game entity, built from a fixed set of button slots. The owner sets
 * Entity, then calls Init, which fetches services, binds each button config to a free slot and
 * calls Refresh. Refresh fills the card image, name and extra info from whichever data modules the
 * entity has, and picks a time provider whose text Update copies to TimeDisplay each frame. A
 * button click either publishes HideContextMenuMessage or clears and rebuilds the buttons from the
 * entity's button provider. HideAndDestroy unbinds every button before destroying the menu.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Park.Debris;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Quatatia.Input.Scripts
{
	public class ContextMenuBase : MonoBehaviour, IViewModel, IContextMenu
	{
		/// <summary>
		/// Exceeding this only logs an error; configs past the free slots are then dropped by
		/// addButtonToContextMenu.
		/// </summary>
		private const int MAX_BUTTON_COUNT = 6;

		/// <summary>
		/// Fixed slots, each with a Position that configs are matched against.
		/// </summary>
		public ContextMenuButton[] Buttons;
		public CardImage CardImage;
		public Text Name;
		public Text TimeDisplay;

		protected GameEntity _entity;

		/// <summary>
		/// Set only when the card comes from IGameEntityDataProvider; GoToShop does nothing while
		/// it is null.
		/// </summary>
		private ICard _card;
		private ILocalization _loca;

		private IInputManager _input;
		private ICardManager _cardManager;
		private IMessageBus _bus;
		/// <summary>
		/// Chosen in Refresh and read by Update only while TimeDisplay is active.
		/// </summary>
		private TimeStateProvider _timeProvider;

		public Info.InfoComponent AdditionalInfo;

		/// <summary>
		/// Must be set before Init, because Refresh reads the entity's modules.
		/// </summary>
		public GameEntity Entity
		{
			get { return _entity; }
			set { _entity = value; }
		}

		public virtual void Init(IEnumerable<ContextMenuButtonConfig> buttons)
		{
			IServiceLocator services = ServiceLocator.Instance;
			_loca = services.GetService<ILocalization>();
			_input = services.GetService<IInputManager>();
			_cardManager = services.GetService<ICardManager>();
			_bus = services.GetService<IMessageBus>();
			AddButtonsToContextMenu(buttons);
			Refresh();
		}

		public virtual void Refresh()
		{
			// Cleared first so a card from an earlier refresh cannot reach GoToShop.
			_card = null;

			if (CardImage != null)
			{
				// Debris is checked first, so a debris entity never takes the card path even if it
				// has other providers.
				if (_entity.HasModule<DebrisDataProvider>())
				{
					CardImage.ImageName = _entity.GetModule<DebrisDataProvider>().GetCardImageName();
				}
				else if (_entity.HasModule<IGameEntityDataProvider>())
				{
					CardImage.Card = _cardManager.GetCard(_entity.GetModule<IGameEntityDataProvider>().CardId);
					_card = CardImage.Card;
				}
				else if (_entity.HasModule<NPCDataProvider>())
				{
					// The NPC card is displayed but not kept in _card, so GoToShop stays inactive
					// for NPCs.
					CardImage.Card = _cardManager.GetCard(_entity.GetModule<NPCDataProvider>().Data.Template.card_id);
				}
			}

			if (_entity.HasModule<IContextMenuNameProvider>())
			{
				Name.text = _entity.GetModule<IContextMenuNameProvider>().GetName();
			}
			else
			{
				Name.text = "missing IContextMenuNameProvider on entity";
			}

			if (AdditionalInfo != null && _entity.HasModule<Galsania.Quatatia.Info.IInfoProvider>())
			{
				AdditionalInfo.InfoProvider = _entity.GetModule<Galsania.Quatatia.Info.IInfoProvider>();
			}

			foreach (var button in Buttons)
			{
				//only refresh buttons without a config
				if (button.Config == null)
				{
					// A slot with no config hides itself in ContextMenuButton.Refresh; slots that
					// hold a config are left as they are.
					button.Refresh();
				}
			}

			//DEBRIS
			if (_entity.HasModule<DebrisDataProvider>() && (_entity.GetModule<DebrisDataProvider>()).CompletionTime != null)
			{
				TimeDisplay.gameObject.SetActive(true);
				_timeProvider = new TimeStateProvider(_entity.GetModule<DebrisDataProvider>());
			}

			//ANIMAL
			if (_entity.HasModule<AnimalDataProvider>() && (_entity.GetModule<AnimalDataProvider>()).CompletionTime != null)
			{
				TimeDisplay.gameObject.SetActive(true);
				_timeProvider = new TimeStateProvider(_entity.GetModule<AnimalDataProvider>());
			}

			//PLANT
			if (_entity.HasModule<PlantDataProvider>() && (_entity.GetModule<PlantDataProvider>()).CompletionTime != null)
			{
				TimeDisplay.gameObject.SetActive(true);
				_timeProvider = new TimeStateProvider(_entity.GetModule<PlantDataProvider>());
			}

			//BUILDING
			if (_entity.HasModule<BuildingDataProvider>() && (_entity.GetModule<BuildingDataProvider>()).CompletionTime != null)
			{
				TimeDisplay.gameObject.SetActive(true);
				_timeProvider = new TimeStateProvider(_entity.GetModule<BuildingDataProvider>());
			}
		}

		private void Update()
		{
			//Update time display if we have one
			if (TimeDisplay.gameObject.activeSelf)
			{
				// Once the provider's text becomes null the display hides and stays hidden until a
				// later Refresh turns it on.
				if (_timeProvider.Text != null)
				{
					TimeDisplay.text = _timeProvider.Text;
				}
				else
				{
					TimeDisplay.gameObject.SetActive(false);
				}
			}
		}

		public virtual void HideAndDestroy()
		{
			if (gameObject != null)
			{
				// Unbinds the buttons first so no click handler stays subscribed on the menu being
				// destroyed.
				DeinitAllButtons();
				Destroy(gameObject);
			}
		}

		public void GoToShop()
		{
			var tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();
			// Does nothing during the tutorial, or when the card is missing or not sold in the
			// shop.
			if (!tutorialManager.InTutorial)
			{
				if (_card != null && _card.in_shop)
				{
					var action = new ShopWindowAction
					{
						Filter = new CardFilter(_card.type, _card.category),
						CardId = _card.Id
					};

					// Opens the shop window filtered to the card's type and category, with this
					// card's id passed in.
					_bus.Publish(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, true));
				}
			}
		}

		protected void AddButtonsToContextMenu(IEnumerable<ContextMenuButtonConfig> configs)
		{
			// Count() and the foreach each walk the sequence, so a lazy source such as the
			// manager's SelectMany calls every provider's GetButtons twice.
			if (configs.Count() > MAX_BUTTON_COUNT)
			{
				GalsaNia.Core.Utils.Logger.Log("You want to add more than " + MAX_BUTTON_COUNT + @" buttons to a ContextMenu! Please check yout DataProviders for wrong ContextMenuButtonConfigs!!", LogLevel.ERROR);
			}
			foreach (ContextMenuButtonConfig config in configs)
			{
				addButtonToContextMenu(config);
			}
		}

		protected void addButtonToContextMenu(ContextMenuButtonConfig config)
		{
			if (config == null)
			{
				return;
			}

			// Takes the first free slot in array order whose Position equals the config's; a Free
			// config takes the first free slot of any position.
			var button = Buttons.FirstOrDefault(b => b.Config == null && (b.Position == config.Position || config.Position == ContextMenuButtonConfig.ContextMenuButtonPosition.Free));
			if (button == null)
			{
				GalsaNia.Core.Utils.Logger.Log("[ContextMenu]No more buttons available when trying to add another button!", LogLevel.ERROR);
				return;
			}

			// Base button types get one of this menu's handlers; any other type keeps the
			// ClickDelegate it came with.
			switch (config.BaseButtonFunction)
			{
				case ContextMenuButtonConfig.BaseButtonType.Move:
					config.ClickDelegate = OnMoveClicked;
					break;
				case ContextMenuButtonConfig.BaseButtonType.Flip:
					config.ClickDelegate = OnFlipClicked;
					break;
				case ContextMenuButtonConfig.BaseButtonType.Remove:
					config.ClickDelegate = OnRemoveClicked;
					break;
				case ContextMenuButtonConfig.BaseButtonType.Sell:
					config.ClickDelegate = OnRemoveClicked;
					break;
			}

			// The Config setter subscribes ClickDelegate before OnButtonClicked is added, so the
			// config's handler runs first on each click.
			button.Config = config;
			button.OnClicked += OnButtonClicked;
		}

		private void OnButtonClicked(ContextMenuButton button)
		{
			if (!gameObject.activeSelf)
			{
				return;
			}

			// CloseOnClick asks the manager, through the bus, to destroy the menu; otherwise the
			// buttons are rebuilt so they reflect the state after the click.
			if (button != null && button.Config != null && button.Config.CloseOnClick)
			{
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideContextMenuMessage(this, Entity));
			}
			else
			{
				DeinitAllButtons();
				AddButtons();
			}
		}

		protected void AddButtons()
		{
			// The rebuild uses the single module GetModule returns, while the manager's first Init
			// gathers buttons from all IContextMenuButtonProvider modules.
			var buttonProvider = _entity.GetModule<IContextMenuButtonProvider>();
			AddButtonsToContextMenu(buttonProvider.GetButtons());
		}

		protected virtual void DeinitAllButtons()
		{
			foreach (var b in Buttons)
			{
				if (b != null && b.gameObject != null)
				{
					// Setting Config to null unsubscribes the old ClickDelegate and hides the
					// button; removing OnButtonClicked stops a rebuild from subscribing it twice.
					b.Config = null;
					b.OnClicked -= OnButtonClicked;
				}
			}
		}

		private void OnMoveClicked(ContextMenuButton button)
		{
			if (_entity != null)
			{
				_input.StartInputMode(new MoveEntityInputMode(_entity, false, null, false, _entity.HasModule<PlantDataProvider>() ? 1 : 1, false));
			}
		}

		private void OnFlipClicked(ContextMenuButton button)
		{
			if (_entity != null)
			{
				var moveEntityInputMode = new MoveEntityInputMode(_entity, false, null, false, _entity.HasModule<PlantDataProvider>() ? 1 : 1, false);
				// The input mode is started before Flip is called on it.
				_input.StartInputMode(moveEntityInputMode);
				moveEntityInputMode.Flip();
			}
		}

		private void OnRemoveClicked(ContextMenuButton button)
		{
		}
	}
}
