/*
 * Fills a breeding info panel with the duration, the chance of a higher level, the price and a
 * level title for a male and a female in a breeding barn. Each of the four write-only setters
 * stores its value and calls Refresh, and LateInit calls Refresh once more. Refresh fills the
 * panel only when all four inputs are non-null and hides the game object otherwise. The chance and
 * price come from the breeding manager fetched in registerServices, which Refresh needs together
 * with the localization service.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingInfoViewModel : ViewModelBehavior
    {
        public ProgressBar BreedingChanceProgressBar;
        public Text TimeLabel;
        public PriceDisplayConfig BreedingPriceComponent;
        public Text BreedingInfoTitle;

        private AnimalDataProvider _maleAnimalData;
        private AnimalDataProvider _femaleAnimalData;

        private IBreedingManager _breedingManager;

        private VOBreedingProcess _breedingProcess;
        private EnclosureObjectDataProvider _breedingBarnObject;

        private ILocalization _loca;

        /// <summary>
        /// Callers set the inputs one after another, so the view stays hidden until the last
        /// missing input arrives, and then Refresh fills it.
        /// </summary>
        public AnimalDataProvider MaleAnimalData
        {
            set {
                this._maleAnimalData = value;
                this.Refresh ();
            }
        }

        public AnimalDataProvider FemaleAnimalData
        {
            set {
                this._femaleAnimalData = value;
                this.Refresh ();
            }
        }

        public VOBreedingProcess BreedingProcess
        {
            set {
                this._breedingProcess = value;
                this.Refresh ();
            }
        }
        public EnclosureObjectDataProvider BreedingBarnObject
        {
            set {
                this._breedingBarnObject = value;
                this.Refresh ();
            }
        }


        protected override void registerServices ()
        {
            base.registerServices ();

            this._breedingManager = _serviceLocator.GetService<IBreedingManager>();
            this._loca = _serviceLocator.GetService<ILocalization> ();
        }

        protected override void LateInit ()
        {
            base.LateInit ();

            this.Refresh ();
        }



        public void Refresh()
        {
            if (this._breedingProcess != null && this._maleAnimalData != null && this._femaleAnimalData != null && this._breedingBarnObject != null) {
                // Re-enables an object that an earlier, incomplete Refresh hid.
                this.gameObject.SetActive (true);

                // Only the male's template duration is used. It is multiplied by 60 because
                // timeSpanString takes seconds here, so 30 becomes 1800 seconds.
                this.TimeLabel.text = GalsaNia.Quatatia.Helper.DateUtils.timeSpanString (this._maleAnimalData.Template.breeding_duration * 60, false);

                // With a maximum of 100, the chance returned by CalculateHigherLevelChance reads
                // as a percentage.
                this.BreedingChanceProgressBar.MaxAmount = 100;
                this.BreedingChanceProgressBar.CurrentAmount = this._breedingManager.CalculateHigherLevelChance (this._maleAnimalData, this._femaleAnimalData, this._breedingProcess, this._breedingBarnObject);

                this.BreedingPriceComponent.Price = this._breedingManager.CalculateBreedingPrice (this._maleAnimalData, this._femaleAnimalData, this._breedingProcess, this._breedingBarnObject);

              
                // The title level is the lower parent level plus one. For levels 3 and 5 it is 4.
                // For levels 10 and 12 it is 11, which the next line shows as "10".
                int animalLevel = Math.Min (this._maleAnimalData.Data.current_level, this._femaleAnimalData.Data.current_level) + 1;

                BreedingInfoTitle.text = this._loca.GetString ("breeding_levelChance", "level", animalLevel > 10 ? 10 + "" : animalLevel + "");
            } else {
                this.gameObject.SetActive (false);
            }

           
        }
    }
}
