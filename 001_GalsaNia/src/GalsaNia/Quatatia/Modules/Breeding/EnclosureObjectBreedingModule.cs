/*
 * Entity module on an enclosure object that drives the park side of breeding. On each simulation
 * update it shows or hides the "breeded" pin, depending on whether the enclosure's current
 * breeding was rolled by the server. Committing that pin plays a sound and opens the breeding
 * window, which the heart context-menu button also opens. FinishBreeding hides the pin and shows a
 * popup whose button starts a BreedingPlacementInputmode for the new animal. The current breeding
 * and the enclosure container are never cached: each access resolves them again through the
 * owner's EnclosureObjectDataProvider, so Owner must be set before any of them is used.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Breeding.DataTransfer;
using GalsaNia.Quatatia.Modules.Breeding.Input;
using GalsaNia.Quatatia.Modules.Breeding.Notifications;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Assets.Quatatia.Modules.Breeding.Messages;
using Assets.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	public class EnclosureObjectBreedingModule : IGameEntityModule, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler
	{
		/// <summary>
		/// Pin key used by UpdateSimulation, FinishBreeding and CommitPinAction, so all three refer
		/// to the same pin.
		/// </summary>
		public const string PIN_BREEDED = "breeded";
		private GameEntity _owner;
		/// <summary>
		/// Live-instance counter. The constructor increments it and the finalizer decrements it, so
		/// it drops only when the garbage collector finalizes an instance.
		/// </summary>
		public static int InstanceCount;

		/// <summary>
		/// Resolved on every access by going from the owner's enclosure object data provider to its
		/// enclosure entity, then to that entity's container module.
		/// </summary>
		EnclosureContainerModule _enclosure {
			get { return Owner.GetModule<EnclosureObjectDataProvider>().EnclosureEntity.GetModule<EnclosureContainerModule >(); }
		}

		public GameEntity Owner
		{
			get
			{
				return _owner;
			}

			set
			{
				_owner = value;
			}
		}

		private IMessageBus _bus;
		private ILocalization _loca;
		private IBreedingManager _breedingManager;
        private IInputManager _inputManager;
        private IFactoryManager _factoryManager;
        private ICardManager _cardManager;

        /// <summary>
        /// Queried from the breeding manager by the enclosure instance id on every read. Code here
        /// treats null as "no breeding running for this enclosure".
        /// </summary>
        public VOBreedingProcess CurrentBreeding
        {
            get { return _breedingManager.GetBreedingProcessForEnclosure(_owner.GetModule<EnclosureObjectDataProvider>().Data.EnclosureInstanceId); }
        }

		public bool UpdatePinPosition {
			get;
			set;
		}

		/// <summary>
		/// Each service dependency is pulled from the global service locator once, here, and kept
		/// for the module's lifetime.
		/// </summary>
		public EnclosureObjectBreedingModule()
		{
			UpdatePinPosition = false;

			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_breedingManager = ServiceLocator.Instance.GetService<IBreedingManager>();
			_loca = ServiceLocator.Instance.GetService<ILocalization>();
            _inputManager = ServiceLocator.Instance.GetService<IInputManager>();
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            _cardManager = ServiceLocator.Instance.GetService<ICardManager>();

			InstanceCount++;
		}

		~EnclosureObjectBreedingModule()
		{
			InstanceCount--;
		}

		/// <summary>
		/// Left empty; the pin logic runs in UpdateSimulation instead.
		/// </summary>
		public void AdvanceSimulation(ParkState state)
		{

		}

		/// <summary>
		/// The pin is visible only when a breeding exists and RolledByServer is true. For example,
		/// a running breeding that has not been rolled yet keeps the pin hidden. CurrentBreeding is
		/// looked up anew for each check.
		/// </summary>
		public void UpdateSimulation()
		{
            if (CurrentBreeding == null || CurrentBreeding.RolledByServer == false)
            {
                Owner.GetModule<PinModule>().HidePin(PIN_BREEDED);
            }else
            {
                Owner.GetModule<PinModule>().ShowPin(PIN_BREEDED);
            }
		}

		/// <summary>
		/// Picks the leftmost occupied cell. The second OrderBy re-sorts by X and, because LINQ
		/// ordering is stable, keeps the Y order among cells with equal X. For cells (2,5), (1,7)
		/// and (1,3) the result is (1,3). First() throws if the entity occupies no cells.
		/// </summary>
		public Cell GetBreedingPinPosition()
		{
			return Owner.Spatial.OccupiedCells.OrderBy(cell => cell.Y).OrderBy(cell => cell.X).First();
		}

		/// <summary>
		/// Only the breeded pin is handled; any other pin name is ignored.
		/// </summary>
		public void CommitPinAction(string pinName)
		{
			if (pinName == PIN_BREEDED)
			{
                Owner.GetModule<SoundModule>().PlaySound("animal_finished"); 

                OpenBreedingWindow();
			}
		}

        /// <summary>
        /// The animal type name in the popup text comes from any animal in the enclosure, so the
        /// enclosure must hold at least one animal when this runs. The pin is hidden before the
        /// popup is shown.
        /// </summary>
        public void FinishBreeding()
        {
			var animalTypeString = _loca.GetString (_enclosure.GetAnyAnimal().Template.game_object_type + "_name");

            Owner.GetModule<PinModule>().HidePin(PIN_BREEDED);

            var notConfig = new NotificationConfig(typeof(StandardNotification),
                                                   new NotificationButton[] {  
                                                    new NotificationButton(_loca.GetString("popup_choose_breeded_animal_button_label"), OnFinishBreedingPopupClosed, true)
                                                   },
                                                   new StandardNotificationData()
                                                   {
                                                       Title = _loca.GetString("popup_choose_breeded_animal_name_title"),
                                                       Content = _loca.GetString("popup_place_breeded_animal_text", "animal", animalTypeString),
                                                       Icon = "heart",
                                                       ShowInForeignPark = false
                                                   });

			_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, notConfig));
        }

        /// <summary>
        /// Button callback of the finish popup. It starts placement of the new animal with the
        /// enclosure's next gender, the current breeding and the card of an existing animal, with
        /// drag and flip off and the first invalid message discarded.
        /// </summary>
        private void OnFinishBreedingPopupClosed(INotification not)
        {
            var gender = _enclosure.GetNextGender (null);

            _inputManager.StartInputMode(new BreedingPlacementInputmode(gender, CurrentBreeding, _cardManager.GetCard(_enclosure.GetAnyAnimal().CardId), _factoryManager, false, false, true));
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: a running breeding comes first,
        /// then an empty enclosure, then at most one grown animal, then no couple. For example, one
        /// grown animal plus babies gives NotEnoughAnimals without the couple check ever running.
        /// </summary>
        public BreedingState IsBreedingPossible()
        {
            if (CurrentBreeding != null)
            {
                return BreedingState.InProgress;
            }

			if (_enclosure.GetAnyAnimal() == null)
            {
                return BreedingState.NoAnimals;
            }
			if (_enclosure.GetGrownAnimalsCount() <= 1)
            {
                return BreedingState.NotEnoughAnimals;
            }
			if (_enclosure.IsCoupleAvailable() == false)
            {
                return BreedingState.NoCouple;
            }

            return BreedingState.Possible;
        }

		/// <summary>
		/// Opens the breeding window in resource-usable mode and hands it this module, the
		/// enclosure object's data provider and its enclosure entity.
		/// </summary>
		private void OpenBreedingWindow()
        {
			_bus.Publish<Navigate>(new Navigate(this, typeof(BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new BreedingWindowAction{BreedingObjectDataProvider = _owner.GetModule<EnclosureObjectDataProvider>(), Enclosure = _owner.GetModule<EnclosureObjectDataProvider>().EnclosureEntity, BreedingModule = this }));
        }

        /// <summary>
        /// Heart context-menu button: same effect as committing the breeded pin, but without the
        /// sound.
        /// </summary>
        private void OnBreed(ContextMenuButton button)
		{
            OpenBreedingWindow();

		}

        /// <summary>
        /// Delegates the upgrade to the enclosure object's data provider.
        /// </summary>
        private void OnUpgrade(ContextMenuButton button)
        {
            _owner.GetModule<EnclosureObjectDataProvider>().UpgradeObject();
        }

		/// <summary>
		/// Yields two buttons lazily. The boolean argument is constant true for breed; for upgrade
		/// it is true only while EnclosureObjectUpgradePrice is non-null.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtons ()
		{
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.BottomLeft,
                "heart",
                OnBreed,
                true,
                Loca.Get("tt_context_menu_building_breed"));

			yield return new ContextMenuButtonConfig(
                        ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft,
                        "icon_upgrade",
                        OnUpgrade,
						Owner.GetModule<EnclosureObjectDataProvider> ().EnclosureObjectUpgradePrice != null,
                         Loca.Get("tt_context_menu_building_breed"));
    
		}
	}
}
