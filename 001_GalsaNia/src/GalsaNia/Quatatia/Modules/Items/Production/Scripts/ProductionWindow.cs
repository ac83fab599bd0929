/*
 * Window for a production building, with tabs for production, overview and upgrades.
 * WindowActionInit loads the building's conversions and production slots, creates the two
 * swipe-list providers once, subscribes to ProductionStartedMessage and opens the start tab. Show
 * switches the tab roots and fills the chosen view; on the production tab, RefreshProductionView
 * pushes slots and conversions into the lists. Update drives a periodic pulse on the visible
 * product tiles and on unselected tabs, and ActivateSlotAnimation wobbles empty slots when a
 * producible tile is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
    public class ProductionWindow : BaseWindow<ProductionWindowAction>
    {
        /// <summary>
        /// Links one tab toggle to the window state it selects and to the root object shown for
        /// that state.
        /// </summary>
        [Serializable]
        public class ToggleConfig
        {
            public Toggle Tab;
            public WindowState State;
            public RectTransform StateRoot;
        }
        
        public Text Title;
        public SwipeListConfig SlotConfig;
        public ProductionOverview Overview;
        public UpgradeComponentViewmodel Upgrades;
        public List<ToggleConfig> Tabs;
        public SwipeListConfig ProductSelectionList;

        private SwipeListContentProvider<ProductSelectionViewModel, IProductConversion> _productSelectionContentProvider;

        private IProductionManager _manager;
        private IEnumerable<IProductConversion> _productConversions;
        private ILocalization _loca;
        private IProductManager _productManager;
        private IPaymentManager _paymentManager;
        private IProductionManager _productionManager;
        private SwipeListContentProvider<ProductionSlotViewModel, IProductionSlot> _slotDataProvider;
        private IEnumerable<IProductionSlot> _productionSlots;
        
        /// <summary>
        /// Tab currently shown; only Show sets it.
        /// </summary>
        public WindowState _currentState;

        /// <summary>
        /// Starts one second short of the 30-second pulse interval, so the first pulse plays about
        /// a second after the window is enabled.
        /// </summary>
        private float _pulseTimer = 30f - 1f;
        private ProductSelectionViewModel[] _productViewModels;
        private ProductionSlotViewModel[] _slotViewModels;

        public ProductionWindow()
        {
        }

        protected override void Init()
        {
            base.Init();
        }

        protected override void WindowActionInit()
        {
            base.WindowActionInit();

            // Looked up by the building's template id, not by its instance.
            _productConversions =
                _manager.GetProductConversionsForBuilding(_windowAction.BuildingData.Template.id);
            
            if (Title != null)
            {
                Title.text = _windowAction.BuildingData.Owner.GetModule<ParkObjectDataProvider>().GetName();
            }

            // Both providers are created once and reused on later window actions; only their data
            // changes.
            if (_productSelectionContentProvider == null)
            {
                _productSelectionContentProvider =
                    new SwipeListContentProvider<ProductSelectionViewModel, IProductConversion>(ProductSelectionList)
                    {
                        UpdateDelegate = UpdateProductSelection,
                        ResetDelegate = ResetProductSelection
                    };
            }
            
            if(_slotDataProvider == null)
            {
                _slotDataProvider = new SwipeListContentProvider<ProductionSlotViewModel, IProductionSlot>(SlotConfig)
                {
                    UpdateDelegate = UpdateSlot
                };
            }

            _productionSlots = _windowAction.BuildingData.Owner.GetModule<ProductionEntityModule>().ProductionSlots;

            // Handed to the base window's cleanup list; each started production refreshes both
            // lists.
            AddSubscribtionForCleanup(_bus.Subscribe<ProductionStartedMessage>(OnProductionStarted));

            // Either shows the tab directly or turns its toggle on; see ActivateTab.
            ActivateTab(_windowAction.StartState);

            // Tiles and slots are captured here only when the window opens on the production tab;
            // Update fetches the tiles again at each pulse.
            if (_currentState == WindowState.Production)
            {
                _productViewModels = ProductSelectionList.ContentWrapper.GetCurrentVisiblePage().GetComponentsInChildren<ProductSelectionViewModel>();
                _slotViewModels = SlotConfig.ContentWrapper.GetCurrentVisiblePage().GetComponentsInChildren<ProductionSlotViewModel>();
            }

            //force content to be locked on enable
            SlotConfig.ContentWrapper.Locked = true;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Resets the pulse countdown on each enable to the field's start value.
            _pulseTimer = 30f - 1f;
            
            //force content to be locked when enabled
            SlotConfig.ContentWrapper.Locked = true;
        }

        protected override void LateInit()
        {
            base.LateInit();
        }

        private void Update()
        {
            _pulseTimer += Time.deltaTime;

            // Fires once per 30 seconds of accumulated frame time, then restarts the timer at 0.
            if (_pulseTimer >= 30f)
            {
                if(_currentState == WindowState.Production)
                {
                    _productViewModels = ProductSelectionList.ContentWrapper.GetCurrentVisiblePage().GetComponentsInChildren<ProductSelectionViewModel>();
                    if(_productViewModels != null)
                    {
                        for(int i = 0; i < _productViewModels.Length; i++)
                        {
                            _productViewModels[i].Pulse.gameObject.SetActive(true);
                            // Staggers the pulses: tile 0 starts at once, tile 1 after 0.25 s and
                            // tile 2 after 0.5 s.
                            _productViewModels[i].Pulse.startDelay = i * 0.25f;
                        }    
                    }
                }
                
                if(Tabs != null)
                {
                    for(int i = 0; i < Tabs.Count; i++)
                    {
                        // Only tabs that are not selected get a pulse.
                        if(!Tabs[i].Tab.isOn)
                        {
                            ParticleSystem pulse =  Tabs[i].Tab.gameObject.GetComponentInChildren<ParticleSystem>();
                            if(pulse != null)
                            {
                                pulse.gameObject.SetActive(true);
                                pulse.Play();
                            }
                        }                   
                    }
                }
                
                
                _pulseTimer = 0f;
            }

            // While the product list is moving, any active tile pulse is hidden.
            if (_currentState == WindowState.Production && ProductSelectionList.ContentWrapper.velocity != Vector2.zero)
            {
                if(_productViewModels != null)
                {
                    foreach (ProductSelectionViewModel productSelectionViewModel in _productViewModels)
                    {
                        if(productSelectionViewModel.Pulse.gameObject.activeSelf == true)
                        {
                            productSelectionViewModel.Pulse.gameObject.SetActive(false);
                        }
                    }    
                }
            }
        }

        public void ActivateSlotAnimation(GameObject sender)
        {
            // The sender must carry a ProductSelectionViewModel. A tile showing its disabled
            // background has nothing left to produce and triggers no wobble.
            if (sender.GetComponent<ProductSelectionViewModel>().DisabledBackground.gameObject.activeSelf)
            {
                return;
            }
            _slotViewModels = SlotConfig.ContentWrapper.GetCurrentVisiblePage().GetComponentsInChildren<ProductionSlotViewModel>();
            if (_slotViewModels != null)
            {
                foreach (ProductionSlotViewModel productionSlotViewModel in _slotViewModels)
                {
                    if (productionSlotViewModel.StateEmpty.gameObject.activeSelf)
                    {
                        // Only empty slots whose animator is idle on layer 0 are triggered, so a
                        // wobble already playing is not restarted.
                        if (productionSlotViewModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                        {
                            productionSlotViewModel.Animator.SetTrigger("PerformWobble");
                        }
                    }
                }    
            }
        }

        public void ActivateTab(WindowState windowState)
        {
            // Does nothing when no tab config matches the state.
            var config = Tabs.FirstOrDefault(t => t.State == windowState);
            if (config != null)
            {
                // Setting isOn to its current value raises no change event, so an already selected
                // tab is shown directly. Otherwise the toggle's change event must lead on to Show,
                // for example through TabChanged.
                if (config.Tab.isOn)
                {
                    Show(config.State);
                }
                else
                {
                    config.Tab.isOn = true;
                }
            }
        }

        public void Show(WindowState windowState)
        {
            // Only roots whose state matches stay active; a state with no config leaves all roots
            // hidden.
            Tabs.ForEach(tab => { tab.StateRoot.gameObject.SetActive(tab.State == windowState); });
            _currentState = windowState;

            switch (windowState)
            {
                case WindowState.Production:
                    RefreshProductionView();
                    break;
                case WindowState.Overview:
                    Overview.SetData(_windowAction.BuildingData, _productConversions);
                    break;
                case WindowState.Upgrade:
                    Upgrades.SetBuildingData(_windowAction.BuildingData);
                    break;
            }
        }

        private void RefreshProductionView()
        {
            // Each list's data is updated before the list is given its provider.
            _slotDataProvider.UpdateData(_productionSlots);
            SlotConfig.UpdateDataProvider(_slotDataProvider);
            _productSelectionContentProvider.UpdateData(_productConversions);
            ProductSelectionList.UpdateDataProvider(_productSelectionContentProvider);
        }

        public void TabChanged(Toggle tab)
        {
            // Calls for a toggle turning off are ignored, so one switch runs Show once.
            if (!tab.isOn)
            {
                return;
            }

            Logger.Log("Activated tab:" + tab.name);
            var config = Tabs.FirstOrDefault(t => t.Tab == tab);
            if (config != null)
            {
                Show(config.State);
            }

            // Asks the tutorial to refresh after every tab switch, even when no config matched.
            _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
        }

        public void OnCollectProduction(IProductionSlot slot)
        {
            _productionManager.CollectProducts(slot, _windowAction.BuildingData);
        }

        #region service accessors

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IProductionManager>();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _productionManager = _serviceLocator.GetService<IProductionManager>();
        }

        #endregion

        private void UpdateSlot(ProductionSlotViewModel vm, IProductionSlot slot, int index)
        {
            // Each slot also receives all of the building's conversions and the building data.
            vm.SetData(slot, _productConversions, _windowAction.BuildingData);
        }

        private void UpdateProductSelection(ProductSelectionViewModel vm, IProductConversion prod, int index)
        {
            vm.SetData(prod);
        }

        private void ResetProductSelection(ProductSelectionViewModel vm, int index)
        {
            // Tiles without data are cleared to their Empty state through SetData(null).
            vm.SetData(null);
        }

        private void OnProductionStarted(ProductionStartedMessage msg)
        {
            RefreshProductionView();
        }

        /// <summary>
        /// The overview tab, and any other state, gets an empty string.
        /// </summary>
        public override string GetAdvisorText()
        {
            if (_currentState == WindowState.Production)
            {
                return Loca.Get("advisor_production");
            }
            if (_currentState == WindowState.Upgrade)
            {
                return Loca.Get("advisor_upgrade");
            }

            return string.Empty;
        }
    }
}
