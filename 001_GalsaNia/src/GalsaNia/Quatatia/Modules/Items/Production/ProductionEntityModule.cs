/*
 * Attaches production behaviour to a building entity. At construction it loads the building's
 * production slots from the production manager. On each simulation update it picks the slot with
 * the earliest completion time and, once that time has run out, shows a "collect_production" pin.
 * Committing that pin hides it and asks the production manager to collect that slot's products.
 * Clicks in the own park and the two context-menu buttons publish navigation messages that open
 * the production window in production or overview state. It also serves as a building working
 * place that accepts every employee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
	public class ProductionEntityModule : IGameEntityModule, IContextMenuButtonProvider, IWorkingPlace, ISimulationListener,IPinActionHandler
	{
	    private IEnumerable<IProductionSlot> _productionSlots;
	    private IMessageBus _messageBus;
	    private IProductManager _productManager;
	    private BuildingDataProvider _buildingData;
		private IProductionSlot _nextFinishableSlot;
        private PinModule _pm;
	    private IProductionManager _productionManager;

	    /// <summary>
	    /// If the manager returns no slots for the building, _productionSlots stays null until
	    /// SetProductionSlots is called, and UpdateSimulation then treats the building as having no
	    /// next slot.
	    /// </summary>
	    public ProductionEntityModule(IMessageBus messageBus, GameEntity entity) 
	    {
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
			_productionManager = ServiceLocator.Instance.GetService<IProductionManager>();

	        _messageBus = messageBus;
            var buildingData = entity.GetModule<GalsaNia.Quatatia.Park.BuildingDataProvider>();
	        _buildingData = buildingData;
	        var productionSlotsForBuilding = (_productionManager as ProductionManager).GetProductionSlotsForBuilding(buildingData.Id);
			if(productionSlotsForBuilding != null)
			{
				_productionSlots = productionSlotsForBuilding.Cast<IProductionSlot>();
			}
	    }
        public GameEntity Owner { get; set; }
        public Cell GetPinCell()
        {
            return Owner.Spatial.Cell;
        }


	    public IProductionSlot NextFinishingSlot
	    {
	        get { return _nextFinishableSlot;  }
	    }

		public IEnumerable<IProductionSlot> ProductionSlots
		{
			get
			{
				return _productionSlots;
			}
		}

	    public void SetProductionSlots(IEnumerable<IProductionSlot> slots)
	    {
	        _productionSlots = slots;
	    }

        /// <summary>
        /// Looked up from Owner on first use and cached; the constructor cannot do this because
        /// Owner is not set there.
        /// </summary>
        private PinModule _pinModule
        {
            get
            {
                if (_pm == null) _pm = Owner.GetModule<PinModule>();
                return _pm;
            }
        }
        
	    /// <summary>
	    /// Collects from the slot chosen by the most recent UpdateSimulation call, and other action
	    /// names are ignored. The pin is hidden first; the next update shows it again if another
	    /// slot has already finished.
	    /// </summary>
	    public void CommitPinAction(string str)
        {
            if (str == "collect_production")
            {
                _pinModule.HidePin("collect_production");
                _productionManager.CollectProducts(_nextFinishableSlot, _buildingData);
            }
        }

	    public void AdvanceSimulation(ParkState state)
	    {
            
	    }

        private void HidePins()
        {

        }

	    public void UpdateSimulation()
	    {
            // Pending entities skip the update, leaving the last chosen slot and the pin state as
            // they were.
            if (Owner.CurrentState == GameEntityState.Pending) return;

	        // Only slots with a completion time are candidates, and the earliest wins: slots
	        // finishing in 30 s and 10 s give the 10 s slot. With no slots, or no timed slots, the
	        // result is null and the pin is hidden.
	        _nextFinishableSlot = _productionSlots != null ? 
				_productionSlots.Where(s => s.CompletionTime != null).OrderBy(s=>s.CompletionTime.DateTime).FirstOrDefault() 
				: null;

	        bool showPin = false;
	        if (_nextFinishableSlot != null)
	        {
	            if (_nextFinishableSlot.CompletionTime != null)
	            {
	                // Zero or negative remaining seconds means the earliest production is ready to
	                // collect.
	                if (_nextFinishableSlot.CompletionTime.GetRemainingSeconds() <= 0)
	                {
	                    showPin = true;
	                    
	                }
	            }
	        }
	        if (showPin)
	        {
				var pinConfig = new PinConfig("collect_production");
                pinConfig.IconPath = "Pins/pin_icon_fetch_wares";
                _pinModule.ShowPin(pinConfig, 1);
	        }
            else
            {
                _pinModule.HidePin("collect_production");
            }
	    }

		/// <summary>
		/// Returns true only in the player's own park, after requesting the production window;
		/// elsewhere the click is left unhandled here.
		/// </summary>
		public bool EntityClicked(bool ownPark)
		{
		    if (ownPark)
		    {
                var navigate = new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(_buildingData, BaseWindow.WindowState.Production));
                _messageBus.Publish(navigate);
		        return true;
		    }
		    else
		    {
                return false;
		    }
		}

	    private void OpenProduction(ContextMenuButton button)
	    {
            var navigate = new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(Owner.GetModule<BuildingDataProvider>(), BaseWindow.WindowState.Production));
            _messageBus.Publish(navigate);
	    }

        private void OpenOverview(ContextMenuButton button)
        {
            var navigate = new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(Owner.GetModule<BuildingDataProvider>(), BaseWindow.WindowState.Overview));
            _messageBus.Publish(navigate);
        }

	    public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.BUILDING; } }
	    public  JobType JobType {
	        get { return null; }
	    }

	    public int WorkingPlaceId
	    {
	        get { return _buildingData.Id; }
	    }
	    public HasJobResultType MayAssign(EmployeeDataProvider employee)
	    {
	        return HasJobResultType.Accept;
	    }

	    public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
	    {
	        return false;
	    }

	    /// <summary>
	    /// Backed by the maxWorkers field below, which starts at 0 and changes only through this
	    /// setter.
	    /// </summary>
	    public int MaxWorkers { get { return maxWorkers; } set { maxWorkers = value; }
	    }

	    public int UsablePathGroups { get{ return 0;} }

	    public Cell GetPreviewCell()
	    {
	        return Owner.Spatial.Cell;
	    }

		int maxWorkers;

		public IEnumerable<ContextMenuButtonConfig> GetButtons()
		{
		    // Buttons are offered only when the building is neither under construction nor showing
		    // a "finish" pin; otherwise the sequence is empty.
		    var constructing = _buildingData.Data.UnderConstruction || _buildingData.IsPinVisible("finish");
            if (!constructing)
            {
                yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft,
                    "icon_open_production", OpenProduction, true);
                yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomLeft,
                    "icon_information", OpenOverview, true);
            }
	    }
	}
}
