/*
 * Drives one production slot in a building's production UI. It switches among empty,
 * premium-purchase, locked, upgrade and product-selection panels according to the slot's state,
 * and starts, cancels or accelerates production through the production manager. A product dragged
 * onto the slot is held as _draggedProduct. Its Quantity is raised as the selection grows and
 * lowered by ProductSelectionView.Quantity when the selection is started, cancelled, changed or
 * reset, so the shown counts stay in step. SetData must supply _slot and _building before Refresh
 * or LateInit read them. Most bus messages cause a Refresh only when they name this slot or this
 * building's slot upgrade.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Production.Payment;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionSlotViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Refresh hides all four state panels and ProductSelectionView, then activates at most one
        /// of them.
        /// </summary>
        public RectTransform StateEmpty;
        public RectTransform StatePremium;
        public RectTransform StateUpgrade;
        public RectTransform StateLocked;
        public Text PremiumText;
        public Text LockedText;
        public Button PremiumBuyButton;
        public Text DefaultText;
        public Button DefaultBuyButton;
        public Text DefaultBuyButtonText;

        public Scripts.ProductSelectionView ProductSelectionView;
        public Animator Animator;

        /// <summary>
        /// Set by SetData; while it is null, Refresh deactivates the whole GameObject.
        /// </summary>
        IProductionSlot _slot;

        public IProductionSlot Slot => _slot;

        IEnumerable<IProductConversion> _conversions;

        IProductionManager _productionManager;
        IPaymentManager _paymentManager;
        Payment.ProductionPaymentService _paymentService;
        Park.BuildingDataProvider _building;

        /// <summary>
        /// Product chosen by dragging onto this slot; cleared when production starts or the
        /// selection is cancelled or reset.
        /// </summary>
        ProductSelectionViewModel _draggedProduct;

        /// <summary>
        /// The building's running upgrade of any kind; code compares it with _slotUpgrade to tell
        /// whether it is this slot's unlock.
        /// </summary>
        VOUpgrade _upgradeRunning;

        UpgradeManager _upgradeManager;

        ITutorialManager _tutorialManager;

        /// <summary>
        /// Snapshot of _draggedProduct taken in SetData and DeInit; Refresh restores it when
        /// ProductSelectionView still holds a selected conversion.
        /// </summary>
        ProductSelectionViewModel _cachedDraggedProduct;
        int _cachedPageIndex;
        /// <summary>
        /// Set in Init. While it is set, Refresh adds the view's quantity back onto a restored
        /// product once, and ResetProductionSlots skips its own subtraction.
        /// </summary>
        bool _refreshAmountOnInit;

        TutorialButton _tutorialButton;

        public void SetData(IProductionSlot slot, IEnumerable<IProductConversion> conversions, Park.BuildingDataProvider building)
        {
            _slot = slot;
            _conversions = conversions;

            // A different building invalidates the current drag and quantity, so they are cleared
            // before the new building is stored.
            if (_building != building)
            {
                ResetProductionSlots();
            }
            _building = building;

            // The drag moves into the cache and is cleared, so Refresh can show the bare slot, or
            // restore the drag if ProductSelectionView still has a conversion selected.
            _cachedDraggedProduct = _draggedProduct;
            _draggedProduct = null;

            Refresh();
        }

        /// <summary>
        /// Reacts to every ProductionSlotChangedMessage, not only this slot's, by rerunning the
        /// amount-button coroutine on this component.
        /// </summary>
        void OnSlotChanged(ProductionSlotChangedMessage obj)
        {
            if (ProductSelectionView != null)
            {
                StartCoroutine(ProductSelectionView.UpdateAmountButtons());
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productionManager = _serviceLocator.GetService<IProductionManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _paymentService = _serviceLocator.GetService<Payment.ProductionPaymentService>();
            _tutorialManager = _serviceLocator.GetService<ITutorialManager>();
            // The as-cast leaves _upgradeManager null if the registered IUpgradeManager is not an
            // UpgradeManager.
            _upgradeManager = _serviceLocator.GetService<IUpgradeManager>() as UpgradeManager;
        }

        protected override void Init()
        {
            base.Init();
            // This timer is what drives OnTimerTick and therefore the upgrade countdown text in
            // RefreshTime.
            StartTimer(1f);

            AddSubscribtionForCleanup(_bus.Subscribe<ProductionStartedMessage>(OnProductionStarted));
            AddSubscribtionForCleanup(_bus.Subscribe<ProductionCollectedMessage>(OnProductionCollected));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyFinishProductionResponse>>(OnProductionAccelerated));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyProductionSlotResponse>>(OnSlotBought));
            AddSubscribtionForCleanup(_bus.Subscribe<ProductionSlotChangedMessage>(OnSlotChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<UpgradeChangedMessage>(OnUpgradeChanged));

            // Lets the next Refresh restore the cached drag and add the view's quantity back to it
            // once.
            _refreshAmountOnInit = true;

            // GetComponent returns null when the buy button has no TutorialButton; RefreshTime
            // checks for that.
            _tutorialButton = DefaultBuyButton.gameObject.GetComponent<TutorialButton>();
        }



        protected override void LateInit()
        {
            base.LateInit();

            // Only upgrade slots resolve the building's Slot-type upgrade template and its
            // instance. RefreshButtons reads _slotUpgradeTemplate.MinLevel, so it depends on this
            // lookup for upgrade slots. FirstOrDefault yields null when nothing matches.
            if (_slot.Type == ProductionSlotType.Upgrade)
            {
                _slotUpgradeTemplate = _upgradeManager.GetUpgradeTemplatesForBuilding(_building).Where(each => each.Type == VOUpgradeTemplate.UpgradeType.Slot).FirstOrDefault();
                _slotUpgrade = _upgradeManager.GetUpgradesForBuilding(_building).Where(each => each.Template == _slotUpgradeTemplate).FirstOrDefault();
            }

            RefreshButtons();
        }

        protected override void DeInit()
        {
            base.DeInit();
            // Keeps the current drag so a later Refresh can restore it.
            _cachedDraggedProduct = _draggedProduct;
        }

        protected override void OnTimerTick()
        {
            RefreshTime();
        }

        /// <summary>
        /// Writes text only for locked upgrade slots. It shows the headline when no upgrade runs,
        /// otherwise the remaining time of the building's running upgrade. The tutorial branch
        /// looks for this button's Id in the active step's inactive-button list.
        /// </summary>
        void RefreshTime()
        {
            if (_slot != null && _slot.Locked && _slot.Type == ProductionSlotType.Upgrade)
            {
                if (_upgradeRunning == null)
                {
                    DefaultText.text = Loca.Get("production_slot_upgrade_headline");
                    if (_tutorialManager.InTutorial && _tutorialButton != null)
                    {
                        string idToCheck = _tutorialManager.GetActiveTutorial().CurrentStep.InactiveTutorialButtons.Where(b => b == _tutorialButton.Id).FirstOrDefault();
                        if (idToCheck != null)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    DefaultText.text = Loca.Get("upgrade_running", "time", Helper.DateUtils.timeSpanString(_upgradeRunning.Completion_Delta_Time.GetRemainingSeconds()));
                }
            }
        }

        /// <summary>
        /// Chooses the panel in this order: no slot hides the object; a locked premium slot shows
        /// the purchase panel or the level lock; any other locked slot shows the upgrade panel. For
        /// an unlocked slot, a running conversion, a dragged product or a still-selected conversion
        /// shows the selection view; otherwise the empty panel is shown. Example: at user level 7
        /// with min_level 10, StateLocked appears with "10" as the level argument.
        /// </summary>
        protected void Refresh()
        {
            // Unity's overloaded equality makes a destroyed object compare equal to null, so calls
            // arriving after destruction stop here.
            if (gameObject == null)
            {
                return;
            }

            if (Slot == null)
            {
                gameObject.SetActive(false);
                _upgradeRunning = null;
                return;
            }

            gameObject.SetActive(true);

            StateEmpty.gameObject.SetActive(false);
            StatePremium.gameObject.SetActive(false);
            StateUpgrade.gameObject.SetActive(false);
            ProductSelectionView.gameObject.SetActive(false);
            StateLocked.gameObject.SetActive(false);

            // Cleared first so that a building without BuildingUpgradeModule ends with no running
            // upgrade.
            _upgradeRunning = null;
            if (_building.Owner.HasModule<BuildingUpgradeModule>())
            {
                _upgradeRunning = _building.Owner.GetModule<BuildingUpgradeModule>().GetRunningUpgrade();
            }

            if (_slot.Locked)
            {
                if (_slot.Type == ProductionSlotType.Premium)
                {
                    // The explicit cast throws InvalidCastException if the slot is not a
                    // VOProductionSlot.
                    if (ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level >= ((VOProductionSlot)_slot).min_level)
                    {
                        StatePremium.gameObject.SetActive(true);
                        if (PremiumText != null)
                        {
                            // Concatenating with string.Empty turns the numeric price into the
                            // string argument the localization call takes.
                            PremiumText.text = Loca.Get("production_slot_premium_headline", "price", _slot.Price.Price + string.Empty);
                        }
                    }
                    else
                    {
                        StateLocked.gameObject.SetActive(true);
                        if (LockedText != null)
                        {
                            LockedText.text = Loca.Get("production_slot_locked_headline", "level", ((VOProductionSlot)_slot).min_level + string.Empty);
                        }
                    }
                }
                else
                {
                    StateUpgrade.gameObject.SetActive(true);
                    RefreshTime();
                }
            }
            else
            {
                if (_slot.ProductConversion != null)
                {
                    ProductSelectionView.gameObject.SetActive(true);
                    ProductSelectionView.SetData(_slot);
                }
                else
                {
                    if (_draggedProduct != null)
                    {
                        ProductSelectionView.gameObject.SetActive(true);
                        // A fresh selection for the dragged product, limited by the building's
                        // cur_max_production.
                        ProductSelectionView.SetData(_draggedProduct.ProductConversion, _building.Data.cur_max_production, _draggedProduct, _slot);
                    }
                    else
                    {
                        if (ProductSelectionView.SelectedConversion != null)
                        {
                            ProductSelectionView.gameObject.SetActive(true);

                            // Reinstates the cached drag. On the first Refresh after Init its
                            // Quantity is raised by the view's quantity, for example 5 + 3 = 8,
                            // and the flag is then cleared so this happens only once.
                            _draggedProduct = _cachedDraggedProduct;
                            if (_draggedProduct != null && _refreshAmountOnInit)
                            {
                                _draggedProduct.Quantity += ProductSelectionView.Quantity;
                                _draggedProduct.UpdateAmount();
                                _refreshAmountOnInit = false;
                            }

                        }
                        else
                        {
                            StateEmpty.gameObject.SetActive(_draggedProduct == null);
                            _refreshAmountOnInit = false;
                        }
                    }
                }
            }
        }

        VOUpgrade _slotUpgrade;
        VOUpgradeTemplate _slotUpgradeTemplate;

        /// <summary>
        /// Does nothing for non-upgrade slots or below the template's MinLevel. Otherwise it sets
        /// the button label: finish if this slot's upgrade is running and expired, construct if it
        /// is running and not expired, and unlock in every other case.
        /// </summary>
        protected void RefreshButtons()
        {
            if (_slot.Type != ProductionSlotType.Upgrade)
            {
                return;
            }

            if (ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level < _slotUpgradeTemplate.MinLevel)
            {
                return;
            }
            _slotUpgrade = _upgradeManager.GetUpgradesForBuilding(_building).Where(each => each.Template == _slotUpgradeTemplate).FirstOrDefault();
            if (_building.Owner.HasModule<BuildingUpgradeModule>())
            {
                _upgradeRunning = _building.Owner.GetModule<BuildingUpgradeModule>().GetRunningUpgrade();
            }

            // This is a reference comparison; another upgrade running on the building falls
            // through to the unlock label.
            if (_upgradeRunning != null && _upgradeRunning == _slotUpgrade)
            {
                if (_upgradeRunning.Completion_Delta_Time.Expired)
                {
                    DefaultBuyButtonText.text = Loca.Get("upgrade_button_finish");
                }
                else
                {
                    DefaultBuyButtonText.text = Loca.Get("upgrade_button_construct");
                }
            }
            else
            {
                DefaultBuyButtonText.text = Loca.Get("production_slot_btn_unlock");
            }
        }

        public void OnProductSelected(ProductSelectionViewModel vm)
        {
            // Ignores drops onto slots that are locked or already producing.
            if (Slot.ProductConversion != null || Slot.Locked)
            {
                return;
            }

            _draggedProduct = vm;
            Refresh();
        }

        public void OnStartProduction()
        {
            // Reads the view's quantity before it is zeroed below. The redraw comes from
            // ProductionStartedMessage via CheckSlot, not from this method.
            _productionManager.StartProduction(_slot, ProductSelectionView.SelectedConversion, ProductSelectionView.Quantity);

            if (_draggedProduct != null)
            {
                _draggedProduct.Quantity -= ProductSelectionView.Quantity;
                _draggedProduct = null;
            }
            ProductSelectionView.Quantity = 0;
        }

        public void OnQuantityChanged(bool add)
        {
            if (_draggedProduct != null)
            {
                // Steps by exactly one with no bounds check here.
                _draggedProduct.Quantity += add ? 1 : -1;
                _draggedProduct.UpdateAmount();
            }
        }

        public void OnAccelerateProduction()
        {
            _productionManager.AccelerateProduction(_slot);
        }

        void ResetProductionSlots()
        {
            if (_draggedProduct != null)
            {
                // Right after Init the product's DeInit has already given the quantity back.
                if (!_refreshAmountOnInit)
                {
                    _draggedProduct.Quantity -= ProductSelectionView.Quantity;
                    _draggedProduct.UpdateAmount();
                }
                _draggedProduct = null;
            }
            ProductSelectionView.Quantity = 0;
            ProductSelectionView.SelectedConversion = null;
        }

        /// <summary>
        /// Undoes the drag's quantity and clears the selection; passing false skips the redraw.
        /// </summary>
        public void OnCancelProduction(bool refresh)
        {
            if (_draggedProduct != null)
            {
                _draggedProduct.Quantity -= ProductSelectionView.Quantity;
                _draggedProduct.UpdateAmount();
                _draggedProduct = null;
            }
            ProductSelectionView.Quantity = 0;
            ProductSelectionView.SelectedConversion = null;

            if (refresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Returns the drag's quantity and refreshes without a drag. It then reinstates the same
        /// product and refreshes again, so ProductSelectionView is rebound to it from a zero
        /// quantity. The second assignment overrides any cached drag that the first Refresh
        /// restored.
        /// </summary>
        public void OnSelectionChanged()
        {
            ProductSelectionViewModel tmp = _draggedProduct;
            if (_draggedProduct != null)
            {
                _draggedProduct.Quantity -= ProductSelectionView.Quantity;
                _draggedProduct.UpdateAmount();
                _draggedProduct = null;
            }
            ProductSelectionView.Quantity = 0;
            Refresh();

            _draggedProduct = tmp;
            Refresh();
        }

        public void UnlockPremium()
        {
            // Slots without a price send no request; success comes back as the payment message
            // that OnSlotBought handles.
            if (_slot.Price != null)
            {
                BuyProductionSlotRequest request = new BuyProductionSlotRequest(_slot, _paymentService, "icon_currency_premium");
                _paymentManager.ExecuteRequest(request);
            }
        }

        /// <summary>
        /// Re-resolves the template and the upgrade instance first, so it does not depend on
        /// LateInit. It picks the same three cases as RefreshButtons: an expired running slot
        /// upgrade is assumed finished, a running one is finished through FinishUpgrade, and
        /// otherwise the upgrade is started when a template exists.
        /// </summary>
        public void UnlockUpgrade()
        {
            _slotUpgradeTemplate = _upgradeManager.GetUpgradeTemplatesForBuilding(_building).Where(each => each.Type == VOUpgradeTemplate.UpgradeType.Slot).FirstOrDefault();
            _slotUpgrade = _upgradeManager.GetUpgradesForBuilding(_building).Where(each => each.Template == _slotUpgradeTemplate).FirstOrDefault();
            if (_building.Owner.HasModule<BuildingUpgradeModule>())
            {
                _upgradeRunning = _building.Owner.GetModule<BuildingUpgradeModule>().GetRunningUpgrade();
            }

            if (_upgradeRunning != null && _upgradeRunning == _slotUpgrade)
            {
                if (_upgradeRunning.Completion_Delta_Time.Expired)
                {
                    _upgradeManager.AssumeUpgradeFinished(_building, _slotUpgrade);
                }
                else
                {
                    _upgradeManager.FinishUpgrade(_building, _slotUpgrade);
                }
            }
            else if (_slotUpgradeTemplate != null)
            {
                _upgradeManager.StartUpgrade(_building, _slotUpgradeTemplate);
            }
        }

        void OnUpgradeChanged(UpgradeChangedMessage message)
        {
            // Matches on both the building id and this slot's upgrade template.
            if (message.Upgrade.Building_Instance_Id == _building.Id && message.Upgrade.Template == _slotUpgradeTemplate)
            {
                if (message.Upgrade.Finished)
                {
                    // Unlocks locally first so the following Refresh shows the unlocked panels.
                    _slot.Locked = false;
                }
                Refresh();
                RefreshButtons();
            }
        }

        protected void UpdateProduct(Products.Scripts.ProductQuantity vm, Products.ProductUserCount data)
        {
            // Turns on valid-count highlighting and the user's count for the row.
            vm.HighlightValidCount = true;
            vm.ShowUserCount = true;
        }

        void OnProductionStarted(ProductionStartedMessage msg)
        {
            CheckSlot(msg.Slot);
        }

        void CheckSlot(IProductionSlot slot)
        {
            if (slot == _slot)
            {
                Refresh();
            }
        }

        void OnProductionCollected(ProductionCollectedMessage msg)
        {
            // Collection also zeroes the selected quantity, regardless of which slot the message
            // named.
            CheckSlot(msg.Slot);
            ProductSelectionView.Quantity = 0;
        }

        void OnProductionAccelerated(PaymentSuccessMessage<BuyFinishProductionResponse> msg)
        {
            // The response only exposes the base request, so it is cast back to the concrete
            // request type to reach its slot.
            CheckSlot(((BuyFinishProductionRequest)msg.Response.Request).Slot);
        }

        void OnSlotBought(PaymentSuccessMessage<BuyProductionSlotResponse> msg)
        {
            CheckSlot(((BuyProductionSlotRequest)msg.Response.Request).Slot);
        }
    }
}
