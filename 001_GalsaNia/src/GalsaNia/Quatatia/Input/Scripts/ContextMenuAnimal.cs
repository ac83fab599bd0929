/*
 * Animal context menu that adds a mood fill bar, a mood level and a gender icon on top of the
 * shared card, name and timer handling in the base menu.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Quatatia.Input.Scripts {
	public class ContextMenuAnimal : ContextMenuBase {
		public MoodComponentBevahiour MoodComponent;
		public AnimalImage AnimalImage;
		public Image MoodFillImage;
		public Image GenderMaleImage;
		public Image GenderFemaleImage;


		public override void Init(IEnumerable<ContextMenuButtonConfig> buttons) {
			base.Init(buttons);
		}

		public override void Refresh() {
			// Runs first so card, name and time display are set before the animal-specific parts.
			base.Refresh();

			var animalData = _entity.GetModule<AnimalDataProvider>();
			var currentHappiness = animalData.Data.current_happiness;
			
			AnimalImage.AnimalData = animalData;

			var moodLevel = animalData.GetHappinessLevel();
			// Image.fillAmount is clamped to 0..1 by Unity, so happiness above the level's
			// threshold still shows a full bar.
			MoodFillImage.fillAmount = currentHappiness / animalData.GetHappinessThreshold(moodLevel);
			MoodComponent.MoodLevel = moodLevel;

			// Any gender other than MALE shows the female icon.
			if (AnimalImage.AnimalData.Gender == AnimalGender.MALE)
			{
				GenderMaleImage.gameObject.SetActive(true);
				GenderFemaleImage.gameObject.SetActive(false);
			}
			else
			{
				GenderMaleImage.gameObject.SetActive(false);
				GenderFemaleImage.gameObject.SetActive(true);
			}
		}
	}
}
