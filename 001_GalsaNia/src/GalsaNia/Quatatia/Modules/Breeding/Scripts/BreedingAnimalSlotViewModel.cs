/*
 * Slot view for one candidate animal in the breeding UI. Assigning AnimalData refreshes the slot:
 * null hides the whole game object; otherwise it sets the image, name, level and a status label
 * and clears the toggle. A timer started in LateInit keeps the cooldown text current. A selected
 * toggle reports the animal to parent objects.
 */
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{

    public class BreedingAnimalSlotViewModel : ViewModelBehavior
    {

		public AnimalImage AnimalImage;
		public Toggle SlotToggle;
	    private ICardManager _cardManager;
		private ILocalization _loca; 
		public Text AnimalName;
		public Text IsBabyLabel;
		public Text LevelLabel;
		private AnimalDataProvider _animalData;

        public BreedingAnimalSlotViewModel()
        {
    
        }

		public AnimalDataProvider AnimalData
        {
            get
            {
                return _animalData;
            }
            set
            {
                _animalData = value;
				Refresh();
            }
        }

		protected override void LateInit()
		{
			base.LateInit();

			this.StartTimer(1);
		}

        protected override void registerServices()
        {
            base.registerServices();
            _cardManager = _serviceLocator.GetService<ICardManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        /// <summary>
        /// The status label shows, in priority order, the baby text, the remaining cooldown, or
        /// nothing. For example, a baby with an active cooldown shows only the baby text here. Each
        /// optional label is skipped when it is not assigned.
        /// </summary>
        private void Refresh()
        {
            if (_animalData != null)
            {
				gameObject.SetActive(true);
				AnimalImage.AnimalData = _animalData;
				// Each newly assigned animal starts unselected, so Selected reports nothing until
				// the toggle is turned on again.
				SlotToggle.isOn = false;
				
				if (IsBabyLabel != null)
				{
					if (_animalData.IsBaby)
					{
						IsBabyLabel.gameObject.SetActive(true);
						IsBabyLabel.text = _loca.GetString("breeding_baby");
					}
					else if (_animalData.Data.breeding_cooldown_expires_delta != null && _animalData.Data.breeding_cooldown_expires_delta.GetRemainingSeconds() > 0)
					{
						IsBabyLabel.gameObject.SetActive(true);

						IsBabyLabel.text = DateUtils.timeSpanString(_animalData.Data.breeding_cooldown_expires_delta.GetRemainingSeconds(), true);
					}
					else
					{
						IsBabyLabel.gameObject.SetActive(false);
					}
				}

				if (AnimalName != null)
				{
					AnimalName.text = _loca.GetString(_animalData.Template.game_object_type + "_name");
				}

				if (LevelLabel != null)
				{
					LevelLabel.text = _animalData.Data.current_level.ToString();
				}

			}
            else
            {
				gameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Reports only when called with true while the toggle is on. SendMessageUpwards calls
		/// BreedingAnimalSelected on this object and its ancestors.
		/// </summary>
		public void Selected(bool active)
		{
			if (active && SlotToggle.isOn)
			{
				gameObject.SendMessageUpwards("BreedingAnimalSelected", _animalData);
			}
		}

		/// <summary>
		/// On each tick, rewrites the cooldown text while time remains, without checking IsBaby. A
		/// baby with an active cooldown therefore switches to the timer text after the first tick.
		/// </summary>
		protected override void OnTimerTick ()
		{
			base.OnTimerTick ();
			
			if (_animalData != null && IsBabyLabel != null && _animalData.Data.breeding_cooldown_expires_delta != null && _animalData.Data.breeding_cooldown_expires_delta.GetRemainingSeconds() > 0)
			{
				IsBabyLabel.gameObject.SetActive(true);
				
				IsBabyLabel.text = DateUtils.timeSpanString(_animalData.Data.breeding_cooldown_expires_delta.GetRemainingSeconds(), true);
			}
		}

    }
}
