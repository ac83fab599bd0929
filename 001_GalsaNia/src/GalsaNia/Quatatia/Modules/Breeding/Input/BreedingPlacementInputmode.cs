/*
 * Card placement input mode for a newly bred animal, started by the enclosure module once a
 * breeding is finished. On commit it writes the chosen gender and a breeding cooldown onto the
 * placed entity, then shows a naming popup. A non-empty name queues a createBreededAnimal batch
 * action; an empty name cancels the placement. ServerCommit then removes the breeding from the
 * manager and announces the change on the bus.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using Assets.Scripts.ViewModels;
using GalsaNia.Assets.Quatatia.Modules.Breeding.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding.Notifications;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Breeding.Input;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Breeding.Input
{
	public class BreedingPlacementInputmode : CardPlacementInputmode
	{
		/// <summary>
		/// These services come from the locator in field initializers, which run before the base
		/// constructor, so they exist by the time any constructor body runs.
		/// </summary>
		private ILocalization _loca = ServiceLocator.Instance.GetService<ILocalization>();
		private VOBreedingProcess _breeding;
		private AnimalGender _gender;
		private ExecutionBatchManager _executionBatchManager = ServiceLocator.Instance.GetService<ExecutionBatchManager>();
        private IBreedingManager _breedingManager = ServiceLocator.Instance.GetService<IBreedingManager>();

		/// <summary>
		/// Only gender and breeding are stored here; the card, factory manager, drag/flip flags and
		/// previous cells go to the base placement mode.
		/// </summary>
		public BreedingPlacementInputmode (AnimalGender gender, VOBreedingProcess breeding, ICard iCard, IFactoryManager factoryManager, bool drag, bool flip = false, bool discardFirstInvalidMsg = true, Cell[] previousCells = null)
			: base (iCard, factoryManager, drag, flip, discardFirstInvalidMsg, previousCells)
		{
			_gender = gender;
			_breeding = breeding; 
		}

		protected override void CommitInternal ()
		{
			// Gender and cooldown are written to the entity before the popup opens. The popup's
			// animal image receives this same data object.
			AnimalDataProvider data = Entity.GetModule<AnimalDataProvider>();
			data.Data.Gender = _gender;
            data.Data.breeding_cooldown_expires_delta = new DeltaTime(9999);

			// OnClose routes the popup result to OnAnimalNameChosen. The first content line shows
			// the breeding's BreededLevel, and the second uses a key suffixed with the gender's
			// TypeString.
			var nameNotConfig = new NotificationConfig(typeof(ChooseBreededAnimalNameNotification), 
                new NotificationButton[] { new NotificationButton(_loca.GetString("popup_choose_breeded_animal_button_label")) }, 
                new ChooseBreededAnimalNameNotificationData()
                {
					Title = _loca.GetString("popup_choose_breeded_animal_name_title"),
					SubTitle = _loca.GetString("popup_choose_breeded_animal_name_undertitle"),
					Content = _loca.GetString("popup_choose_breeded_animal_text1", "level", _breeding.BreededLevel.ToString()),
					Content2 = _loca.GetString("popup_choose_breeded_animal_text2_" + _gender.TypeString),
                    ShowInForeignPark = false,
                    OnClose = OnAnimalNameChosen,
                    AnimalData = data
                });

			_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, nameNotConfig));
		}

	    /// <summary>
	    /// Runs the base commit first, then removes the breeding from the manager, and only then
	    /// publishes BreedingChangedMessage, so listeners get the message after the removal.
	    /// </summary>
	    protected override void ServerCommit()
	    {
	        base.ServerCommit();

			_breedingManager.RemoveBreeding(_breeding);

			_bus.Publish<BreedingChangedMessage>(new BreedingChangedMessage(this, _breeding));

			Entity.GetModule<AnimalDataProvider>().PlaySound();
	    }

		/// <summary>
		/// Reads the typed name directly from the popup's input field, so any non-empty text,
		/// including whitespace, is accepted. The batch payload takes position and flip state from
		/// the placed entity, and sends a null enclosure_id when the animal has no enclosure
		/// entity.
		/// </summary>
		private void OnAnimalNameChosen(INotification not)
		{
			ChooseBreededAnimalNameNotification notification = (ChooseBreededAnimalNameNotification)not;
			AnimalDataProvider animalDataProvider = Entity.GetModule<AnimalDataProvider>();

		 	if (notification.NameInput.text.Length > 0) 
			{
				WaitingForServerConfirmation = true;

				SetEnclosures ();

				_executionBatchManager.LazyBatch.AddBatchActionForEntity(Entity.GetModule<AnimalDataProvider>(), Entity.Spatial.Cell.X, Entity.Spatial.Cell.Y, new Dictionary<string, object> {
						{ "action", "createBreededAnimal" },
						{ "prototype_id", animalDataProvider.AnimalID },
						{ "cell_x", Entity.Spatial.Cell.X },
						{ "cell_y", Entity.Spatial.Cell.Y },
						{ "flipped", Entity.Spatial.Flipped },
						{ "enclosure_id", animalDataProvider.EnclosureEntity == null ? (int?)null : animalDataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>().Id },
						{ "gender", _gender.TypeString },
						{ "breeding_id", _breeding.Id },
						{ "name", notification.NameInput.text },
					}, this);
			} else {
				Cancel();
			}
			
		}


	}
}
