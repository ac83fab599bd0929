/*
 * Breeding window with two states, chosen by whether the barn's enclosure already has a breeding
 * process. In the selection state, female and male swipe lists let the player pick a pair, preview
 * chance and price, and start breeding. In the running state, the ongoing process is shown with
 * fodder, upgrade and finish actions. OnAwake builds the list providers, registerServices fetches
 * the services, Init starts a timer and subscribes to payment success messages, LateInit chooses
 * the state, and DeInit clears the selection and stops the timer. While running, each timer tick
 * updates the countdown and buttons, and payment messages refresh the info panel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Breeding.Payment;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingWindow : BaseWindow<BreedingWindowAction>
    {
        /// <summary>
        /// InitWindowByState keeps exactly one of these two containers active, matching
        /// _currentState.
        /// </summary>
        public GameObject BreedingSelectionStateContainer;
        public GameObject BreedingRunningStateContainer;

        #region BreedingSelectionState
        public ToggleGroup SelectionFemaleToggleGroup;
        public SwipeListConfig SelectionFemaleSwipeListConfig;
        /// <summary>
        /// Created once in OnAwake. Its update delegate puts each slot's toggle into
        /// SelectionFemaleToggleGroup, so the female slots share one toggle group.
        /// </summary>
        private SwipeListContentProvider<BreedingAnimalSlotViewModel, AnimalDataProvider> _femalePageContentProvider;

        public ToggleGroup SelectionMaleToggleGroup;
        public SwipeListConfig SelectionMaleSwipeListConfig;
        private SwipeListContentProvider<BreedingAnimalSlotViewModel, AnimalDataProvider> _malePageContentProvider;

        /// <summary>
        /// The AnimalData of these two images is the current pair selection, which CanBreed,
        /// OnBreedClicked and the selection info panel read.
        /// </summary>
        public AnimalImage SelectedMaleImage;
        public AnimalImage SelectedFemaleImage;

        public BreedingInfoViewModel SelectionBreedingInfo;
        public Button StartBreedingButton;
        #endregion

        #region BreedingRunningState
        public BreedingAnimalSlotViewModel RunningMaleAnimalSlot;
        public BreedingAnimalSlotViewModel RunningFemaleAnimalSlot;

        public BreedingInfoViewModel RunningBreedingInfo;

        public Button FodderButton;
        public Text FodderButtonLabel;
        public Button UpgradeButton;
        public Text UpgradeButtonLabel;

        public Button FinishButton;
        #endregion

        /// <summary>
        /// Set by InitWindowByState and null in the selection state. The running-state handlers
        /// dereference it.
        /// </summary>
        private VOBreedingProcess _breedingProcess;

        private ILocalization _loca;
        private IGameConstants _gameConstants;
        private IBreedingManager _manager;
        private IEntityManager _entityManager;

        /// <summary>
        /// Read by OnTimerTick, so ticks only do work in the running state.
        /// </summary>
        private BreedingWindowState _currentState;

        /// <summary>
        /// True only when both animals are chosen, neither is a baby, and each cooldown is either
        /// null or at zero or fewer remaining seconds. A male with 30 seconds of cooldown left
        /// keeps it false.
        /// </summary>
        private bool CanBreed
        {
            get {
                return this.SelectedMaleImage.AnimalData != null && !this.SelectedMaleImage.AnimalData.IsBaby && (this.SelectedMaleImage.AnimalData.Data.breeding_cooldown_expires_delta == null || this.SelectedMaleImage.AnimalData.Data.breeding_cooldown_expires_delta.GetRemainingSeconds() <= 0) && this.SelectedFemaleImage.AnimalData != null && !this.SelectedFemaleImage.AnimalData.IsBaby && (this.SelectedFemaleImage.AnimalData.Data.breeding_cooldown_expires_delta == null || this.SelectedFemaleImage.AnimalData.Data.breeding_cooldown_expires_delta.GetRemainingSeconds() <= 0);
            }
        }

        #region UnityLifecycle

        public override void OnAwake ()
        {
            base.OnAwake ();

            // The null checks keep the providers and their delegates from being rebuilt if OnAwake
            // runs again.
            if (this._femalePageContentProvider == null) {
                this._femalePageContentProvider = new SwipeListContentProvider<BreedingAnimalSlotViewModel, AnimalDataProvider>(this.SelectionFemaleSwipeListConfig);
                this._femalePageContentProvider.UpdateDelegate = this.UpdateFemaleAnimalSlot;
                this._femalePageContentProvider.ResetDelegate = this.ResetAnimalSlot;
            }

            if (this._malePageContentProvider == null) {
                this._malePageContentProvider = new SwipeListContentProvider<BreedingAnimalSlotViewModel, AnimalDataProvider>(this.SelectionMaleSwipeListConfig);
                this._malePageContentProvider.UpdateDelegate = this.UpdateMaleAnimalSlot;
                this._malePageContentProvider.ResetDelegate = this.ResetAnimalSlot;
            }

            // Disables the start button until a valid pair is selected.
            this.CheckStartBreedingConditions ();
        }

        private void UpdateFemaleAnimalSlot(BreedingAnimalSlotViewModel vm, AnimalDataProvider data, int index)
        {
            vm.AnimalData = data;
            vm.SlotToggle.@group = this.SelectionFemaleToggleGroup;
        }
        private void UpdateMaleAnimalSlot(BreedingAnimalSlotViewModel vm, AnimalDataProvider data, int index)
        {
            vm.AnimalData = data;
            vm.SlotToggle.@group = this.SelectionMaleToggleGroup;
        }
        /// <summary>
        /// Clears the data so that a recycled slot shows no animal.
        /// </summary>
        private void ResetAnimalSlot(BreedingAnimalSlotViewModel vm, int index)
        {
            vm.AnimalData = null;
        }

        protected override void registerServices ()
        {
            base.registerServices ();
            
            this._manager = _serviceLocator.GetService<IBreedingManager>();
            this._entityManager = _serviceLocator.GetService<IInstanceManager>().Own.EntityManager;

            this._loca = _serviceLocator.GetService<ILocalization> ();
            this._gameConstants = _serviceLocator.GetService<IGameConstants> ();
        }

        protected override void Init ()
        {
            base.Init ();

            // The timer's ticks arrive in OnTimerTick, which drives the running-state countdown.
            this.StartTimer (1f);

            // Payment success for fodder and for an enclosure object upgrade is handled in
            // OnFodderBought and OnUpgradeBought.
            this.AddSubscribtionForCleanup (this._bus.Subscribe<PaymentSuccessMessage<BuyBreedingFodderResponse>>(this.OnFodderBought));
            this.AddSubscribtionForCleanup (this._bus.Subscribe<PaymentSuccessMessage<UpgradeEnclosureObjectResponse>>(this.OnUpgradeBought));
        }

        protected override void LateInit ()
        {
            base.LateInit ();

            this.InitWindowByState ();
        }

        protected override void DeInit ()
        {
            base.DeInit ();

            // Clearing and hiding both selected images makes a reopened window start with no pair,
            // so CanBreed is false.
            this.SelectedFemaleImage.AnimalData = null;
            this.SelectedFemaleImage.gameObject.SetActive (false);

            this.SelectedMaleImage.AnimalData = null;
            this.SelectedMaleImage.gameObject.SetActive (false);

            this.StopTimer ();
        }

        #endregion

        #region State handling

        private void InitWindowByState()
        {
            // Without an action or an enclosure, nothing changes and the containers keep their
            // previous states.
            if (this._windowAction != null && this._windowAction.Enclosure != null)
            {
                // Looks up the process by the barn's EnclosureInstanceId. Null means no breeding
                // is in progress, which selects the selection state.
                VOBreedingProcess breedingProcess = _manager.GetBreedingProcessForEnclosure (this._windowAction.BreedingObjectDataProvider.Data.EnclosureInstanceId);

                this._breedingProcess = breedingProcess;

                if (breedingProcess == null) {
                    this._currentState = BreedingWindowState.BreedingSelection;

                    this.BreedingSelectionStateContainer.SetActive (true);
                    this.BreedingRunningStateContainer.SetActive (false);

                    // Both lists are filled from the enclosure's animals filtered by gender. Each
                    // provider is updated before it is handed to its swipe list config.
                    this._femalePageContentProvider.UpdateData (this._windowAction.Enclosure.GetModule<EnclosureContainerModule> ().GetAllAnimals (AnimalGender.FEMALE));
                    this.SelectionFemaleSwipeListConfig.UpdateDataProvider (this._femalePageContentProvider);

                    this._malePageContentProvider.UpdateData (this._windowAction.Enclosure.GetModule<EnclosureContainerModule> ().GetAllAnimals (AnimalGender.MALE));
                    this.SelectionMaleSwipeListConfig.UpdateDataProvider (this._malePageContentProvider);

                    this.CheckStartBreedingConditions ();

                } else {
                    this._currentState = BreedingWindowState.BreedingRunning;

                    this.BreedingSelectionStateContainer.SetActive (false);
                    this.BreedingRunningStateContainer.SetActive (true);

                    // The process stores only animal ids, so each animal is found by scanning
                    // every ANIMALS entity for a matching Data.id. Both must exist, because the
                    // results are dereferenced below.
                    GameEntity maleGameEntity = this._entityManager.GetEntitiesOfType (GameEntityTypeZoo.ANIMALS).FirstOrDefault (each => each.GetModule<AnimalDataProvider>().Data.id == breedingProcess.MaleId);
                    GameEntity femaleGameEntity = this._entityManager.GetEntitiesOfType (GameEntityTypeZoo.ANIMALS).FirstOrDefault (each => each.GetModule<AnimalDataProvider>().Data.id == breedingProcess.FemaleId);
                
                    this.RunningMaleAnimalSlot.AnimalData = maleGameEntity.GetModule<AnimalDataProvider> ();
                    this.RunningFemaleAnimalSlot.AnimalData = femaleGameEntity.GetModule<AnimalDataProvider> ();

                    // Each setter triggers a Refresh. The panel becomes complete once
                    // BreedingBarnObject, set last, is supplied.
                    this.RunningBreedingInfo.BreedingProcess = breedingProcess;
                    this.RunningBreedingInfo.MaleAnimalData = maleGameEntity.GetModule<AnimalDataProvider> ();
                    this.RunningBreedingInfo.FemaleAnimalData = femaleGameEntity.GetModule<AnimalDataProvider> ();
                    this.RunningBreedingInfo.BreedingBarnObject = this._windowAction.BreedingObjectDataProvider;

                    // Sets the buttons and countdown right away instead of waiting for the first
                    // tick.
                    this.CheckRunningBreedingButtons ();
                }

            }
        }

        private void CheckRunningBreedingButtons()
        {
            // At zero or fewer remaining seconds the process is done, and only Finish is shown.
            // Both branches overwrite the full duration that RunningBreedingInfo.Refresh wrote to
            // TimeLabel.
            if (_breedingProcess.CompletionDeltaTime.GetRemainingSeconds () <= 0) {
                this.RunningBreedingInfo.TimeLabel.text = _loca.GetString ("global_ready");
                this.FinishButton.gameObject.SetActive (true);
                this.FodderButton.gameObject.SetActive (false);
                this.UpgradeButton.gameObject.SetActive (false);
            } else {
                this.RunningBreedingInfo.TimeLabel.text = GalsaNia.Quatatia.Helper.DateUtils.timeSpanString (_breedingProcess.CompletionDeltaTime.GetRemainingSeconds (), true);
                this.FinishButton.gameObject.SetActive (false);

                this.FodderButton.gameObject.SetActive (true);
                // Fodder can be bought once per process, and the button is disabled once
                // BonusFodder is true.
                this.FodderButton.interactable = !_breedingProcess.BonusFodder;

                this.UpgradeButton.gameObject.SetActive (true);
                // The upgrade stays enabled only while the barn object has a non-null
                // EnclosureObjectUpgradePrice.
                this.UpgradeButton.interactable = this._windowAction.BreedingObjectDataProvider.EnclosureObjectUpgradePrice != null;

                // The upgrade bonus text comes from the game constant
                // breeding_enclosure_object_bonus_per_stage, while the fodder label uses a fixed
                // 50.
                UpgradeButtonLabel.text = _loca.GetString ("breeding_btn_stableupgrade", "upgradebonus", this._gameConstants.GetNumber ("breeding_enclosure_object_bonus_per_stage").ToString() );
                FodderButtonLabel.text = _loca.GetString ("breeding_btn_fertilityfood", "foodbonus",50.ToString() );
            }
            
        }

        #endregion

        #region UIHandling

        /// <summary>
        /// Any gender other than FEMALE goes to the male image. A new pick replaces the earlier
        /// pick of the same gender.
        /// </summary>
        public void BreedingAnimalSelected(AnimalDataProvider animalData)
        {
            if (animalData.Gender == AnimalGender.FEMALE) {
                this.SelectedFemaleImage.gameObject.SetActive (true);
                this.SelectedFemaleImage.AnimalData = animalData;
            } else {
                this.SelectedMaleImage.gameObject.SetActive (true);
                this.SelectedMaleImage.AnimalData = animalData;
            }

            if (this.SelectedFemaleImage.AnimalData != null && this.SelectedMaleImage.AnimalData != null) {
                this.SelectionBreedingInfo.MaleAnimalData = this.SelectedMaleImage.AnimalData;
                this.SelectionBreedingInfo.FemaleAnimalData = this.SelectedFemaleImage.AnimalData;
                this.SelectionBreedingInfo.BreedingBarnObject = this._windowAction.BreedingObjectDataProvider;

                // Builds a preview process with Id -1 and only the enclosure and animal ids, so
                // the manager can price a pair that has not started. Set last, it completes the
                // panel's four inputs.
                this.SelectionBreedingInfo.BreedingProcess = new VOBreedingProcess () {
                    Id = -1,
                    EnclosureInstanceId = this._windowAction.BreedingObjectDataProvider.Data.EnclosureInstanceId,
                    MaleId = this.SelectedMaleImage.AnimalData.Id,
                    FemaleId = this.SelectedFemaleImage.AnimalData.Id
                };
            }

            this.CheckStartBreedingConditions ();
        }

        private void CheckStartBreedingConditions()
        {
            if (CanBreed) {
                StartBreedingButton.interactable = true;
            } else {
                StartBreedingButton.interactable = false;
            }
        }

        /// <summary>
        /// CanBreed is checked again before starting. The price shown in the selection panel is
        /// passed to StartBreeding, and the window then closes.
        /// </summary>
        public void OnBreedClicked()
        {
            if (CanBreed) {
                _manager.StartBreeding (this.SelectedMaleImage.AnimalData, this.SelectedFemaleImage.AnimalData, this.SelectionBreedingInfo.BreedingPriceComponent.Price);
                this.Close (CloseType.Unspecified);
            }
        }

        public void OnFodderClicked()
        {
            // The outcome is handled in OnFodderBought when the payment succeeds.
            _manager.BuyBonusFodder (this._breedingProcess, this.RunningMaleAnimalSlot.AnimalData, this.RunningFemaleAnimalSlot.AnimalData);
        }

        public void OnUpgradeClicked()
        {
            // The outcome is handled in OnUpgradeBought when the payment succeeds.
            this._windowAction.BreedingObjectDataProvider.UpgradeObject ();
        }

        public void OnFinishClicked()
        {
            // The window closes without animation before the breeding module is asked to finish.
            this.Close (CloseType.NeverAnimate);
            this._windowAction.BreedingModule.FinishBreeding ();
        }

        #endregion

        #region BaseWindow overrides

        protected override void OnTimerTick ()
        {
            base.OnTimerTick ();

            if (this._currentState == BreedingWindowState.BreedingRunning) {
                this.CheckRunningBreedingButtons ();
            }
            
        }

        #endregion

        #region SubscribtionHandling
            
        /// <summary>
        /// Refresh recomputes chance and price and resets TimeLabel to the full duration until the
        /// next tick. The button is disabled at once instead of waiting for that tick.
        /// </summary>
        private void OnFodderBought(PaymentSuccessMessage<BuyBreedingFodderResponse> message)
        {
            this.RunningBreedingInfo.Refresh ();
            FodderButton.interactable = false;
        }

        private void OnUpgradeBought(PaymentSuccessMessage<UpgradeEnclosureObjectResponse> message)
        {
            this.RunningBreedingInfo.Refresh ();
            // Reads the price again, so the button turns off when no further upgrade price exists.
            this.UpgradeButton.interactable = this._windowAction.BreedingObjectDataProvider.EnclosureObjectUpgradePrice != null;
        }

        #endregion
    }
}
