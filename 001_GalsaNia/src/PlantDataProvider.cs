/*
 * Gives a placed plant entity its gameplay behaviour: growth state, watering, harvesting,
 * fertilizing and selling, shown through pins and context-menu buttons. Server actions are queued
 * on execution batches, and their results come back through ActionDone or ActionFailed, which
 * update local data, statistics and entity removal. UpdateSimulation turns the current data and
 * timers into pin visibility. GetButtons recomputes the network of neighbouring plants that the
 * "all" handlers then act on. Employees can also do the watering through the job interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using Galsania.Quatatia.Info;
using Galsania.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Park.Plants;


public class PlantDataProvider : ParkObjectDataProvider<VOPlantTemplate, VOPlant>, IContextMenuButtonProvider, IContextMenuProvider,
	ITimeProvider, IWorkingPlace, IInfoProvider, IJobProvider, IEntityClickedModule, ISimulationListener, IPinActionHandler, ISellable
{
	public const string PinWater = "water_plants";
	public const string PinHarvest = "fetch_wares";
	public const string PinSell = "sell_plants";

    public const string BUY_OPTION_FINISH_PLANT = "finish_plant_fee";

	/// <summary>
	/// Services come in through the constructor, not the service locator, so the factory decides
	/// which instances each plant uses.
	/// </summary>
	private IStatistics _statistics;
	private IProductManager _productManager;
	private ICardManager _cardManager;
	private ITutorialManager _tutorial;
	/// <summary>
	/// True from the moment a harvest is queued until its result or failure comes back; while set,
	/// the harvest and water pins stay hidden and watering is blocked.
	/// </summary>
	private bool _waitForHarvest;
	private IMessageBus _messageBus;
	/// <summary>
	/// Filled by GetButtons and read by the "all" handlers, so those handlers see the network
	/// computed when the menu was last built.
	/// </summary>
	private IEnumerable<PlantDataProvider> _plantNetwork;
	private ParkPaymentService _paymentService;
	private IPaymentManager _paymentManager;
	private PinModule _pinModule;

	/// <summary>
	/// Watering progress left for employees; DoJob subtracts worker power, and CommitPinAction
	/// resets it to 100.
	/// </summary>
	private float _workToDo = 100;

	public PlantDataProvider(GameEntity owner, VOPlantTemplate template, VOPlant data,
		ExecutionBatchManager executionBatchManager, IMessageBus messageBus, PinModule pinModule, IProductManager productManager, ICardManager cardManager, ParkPaymentService paymentService, IPaymentManager paymentManager, IStatistics statistics, ITutorialManager tutorial)
		: base(owner, template, data, GameEntityTypeZoo.PLANTS, executionBatchManager)
	{
		createAction = "createPlants";
		updateAction = "updatePlant";
		this._messageBus = messageBus;
		this._pinModule = pinModule;
		this._statistics = statistics;
		this._productManager = productManager;
		this._cardManager = cardManager;
		this._paymentService = paymentService;
		this._paymentManager = paymentManager;
		this._tutorial = tutorial;
		this._defaultSound = "place_plant";
		_placementSound = "place_plant";
	}

	/// <summary>
	/// Shared by every plant; the infinite value is passed to PinConfig for all three pins.
	/// </summary>
	private static PinConfig HarvestPin = new PinConfig(PinHarvest, null, float.PositiveInfinity) {IconPath = "Pins/pin_icon_fetch_wares"};
	private static PinConfig WaterPin = new PinConfig(PinWater, null, float.PositiveInfinity) {IconPath = "Pins/pin_icon_water_plants"};
	private static PinConfig SellPin = new PinConfig(PinSell, null, float.PositiveInfinity) { IconPath = "Pins/pin_icon_sell" };

	protected override void AddCreationData(Dictionary<string, object> list) {
		base.AddCreationData(list);

		// Sends exactly one cell, the owner's current cell, as a one-element array of coordinate
		// dictionaries.
		list.Add("cells", (from each in Enumerable.Repeat(Owner.Spatial.Cell, 1)
				select new Dictionary<string, object>() {
			{ "cellX", each.X }, { "cellY", each.Y }
		}).ToArray());
	}

	public void ComittingMultiCreation() {
		UpdatePosition();
		ShowPlacementEffects();
	}

	private void OpenSell(ContextMenuButton b = null) {
        // Selling takes two steps: this popup only asks, and the queued sell action starts only
        // from the OK button callback.
        _messageBus.Publish(new ShowPopupMessage(this, typeof(DirectSellNotification), new NotificationButton[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", (INotification notification) => Sell())}, new DirectSellNotificationData() { Entity = Owner}));
	}

	public void Sell() {
		// Uses the immediate batch, whereas watering and harvesting go through the lazy batch; the
		// money effect is shown later in ActionDone.
		_executionBatchManager.ImmediateBatch
				.AddBatchActionForEntity(this, data.cell_x, data.cell_y,
				new Dictionary<string, object>() { { "action", "sellPlant" }, { "id", data.id } },
				null);
	}

	/// <summary>
	/// Takes plants in network order while the warehouse has room. After the first plant that does
	/// not fit, overSpaced stays true and every later harvestable plant is counted in noHarvest.
	/// Example: four ripe plants where the third does not fit gives plants=2, noHarvest=2.
	/// </summary>
	private void OnHarvestAll(ContextMenuButton button) {
		int noHarvest = 0;
		List<PlantDataProvider> plants = new List<PlantDataProvider>();
		bool overSpaced = false;
		if (_waitForHarvest) return;
		foreach (var plant in _plantNetwork) {
			if (!plant.MayHarvest) continue;
			if (!overSpaced && _productManager.HasWarehouseSpace(plant.Template.product_quantity, false)) {
				plants.Add(plant);
			} else {
				overSpaced = true;
				noHarvest++;
			}
		}

		// If nothing fits, the warehouse-full notice appears only when space was the reason; if no
		// plant was ripe, nothing happens.
		if (plants.Count == 0) {
			if (overSpaced) {
				_productManager.ShowWarehouseSpaceExceeded();
			}
			return;
		}

		var request = new HarvestAllPlantsRequest(plants, noHarvest, _productManager.WarehouseUpgradesLeft(), _paymentService);
		_paymentManager.ExecuteRequest(request);
	}

	private void OnFertilizeAll(ContextMenuButton button) {
		// The query is lazy, so Count and the request both evaluate it against the current plant
		// states.
		var plants = _plantNetwork.Where((p) => p.MayFertilize);
		if (plants.Count() == 0) return;

		var request = new FinishAllPlantsRequest(plants, _paymentService);
		_paymentManager.ExecuteRequest(request);
	}

	private void OnFertilize(ContextMenuButton button) {
		var request = new FinishPlantRequest(this, _paymentService);
		_paymentManager.ExecuteRequest(request);
	}

	private void OnSellAll(ContextMenuButton button) {
		// Only trees that are neither growing nor ripe take part, and the list is built now,
		// before the confirmation appears.
		var plants = _plantNetwork.Where((p) => p.MaySell && !p.MayFertilize && !p.MayHarvest).ToList();
		if (plants.Count() == 0) return;

		_messageBus.Publish(new ShowTextMessage(this, Loca.Get("sell_all_plants_text"),
			Loca.Get("sell_all_plants_title"), _cardManager.GetCard(Template.card_id),
			new NotificationButton[] { new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ", (not) => {
					plants.ForEach((p) => p.Sell());
					// Clearing the network makes the next GetButtons call recalculate it without
					// the sold plants.
					_plantNetwork = null;
				})}));
     }

    public bool EntityClicked(bool ownPark)
    {
        return !ownPark;
    }

	public void AdvanceSimulation(ParkState state) {
	}

	/// <summary>
	/// Growth counts as complete only when a completion timer exists and has expired; missing data
	/// or no timer means not complete.
	/// </summary>
	private bool CompletedGrowth { get {
		return data != null && data.completion_delta_time != null && data.completion_delta_time.Expired;
	} }

	private bool MayHarvest {
		get {
			// Requires a finished tutorial step, completed growth and at least one remaining
			// production.
			return TutorialAllowed("tutorial_013") && CompletedGrowth && Data.productions_left >= 1;
		}
	}

	private bool MayFertilize {
	    get {
	        // True while a completion timer is still running, so this is the opposite of
	        // CompletedGrowth only when a timer exists.
	        return data.completion_delta_time != null && !data.completion_delta_time.Expired;
	    }
	}

	private bool MaySell {
		get {
			return PlantType.TREE == Template.plant_type;
		}
	}

	/// <summary>
	/// Runs each simulation update; an id of 0 hides the harvest and water pins and leaves the sell
	/// pin alone.
	/// </summary>
	public void UpdateSimulation() {
		if (data.id != 0 && MayHarvest && !_waitForHarvest) {
			_pinModule.ShowPin(HarvestPin);
		} else {
			_pinModule.HidePin(PinHarvest);
		}

		if (data.id != 0 && CanWater) {
			_pinModule.ShowPin(WaterPin);
		} else {
			_pinModule.HidePin(PinWater);
		}

		// The sell pin is managed only for plants with more than one production; it appears once
		// no growth timer exists and no productions are left.
		if (data.id != 0 && Template.max_productions > 1) {
			if (Data.completion_delta_time == null && Data.productions_left <= 0) {
				_pinModule.ShowPin(SellPin);
			} else {
				_pinModule.HidePin(PinSell);
			}
		}
	}

	/// <summary>
	/// Watering needs growth still in progress, an expired watering timer and no harvest in flight.
	/// </summary>
	private bool CanWater {
		get {
			return TutorialAllowed("tutorial_013") &&
					!CompletedGrowth
					&& data.next_acc_delta_time != null
					&& data.next_acc_delta_time.Expired && !_waitForHarvest;
		}
	}

	private bool TutorialAllowed(string tutorialID) {
		return _tutorial.IsTutorialFinished(tutorialID);
	}

	/// <summary>
	/// The pin names are checked independently. Any pin action resets employee work, so watering by
	/// pin also discards partial progress.
	/// </summary>
	public void CommitPinAction(string pinName) {
		if (pinName == PinHarvest) {
			Harvest();
		}
		if (pinName == PinWater) {
			Water();
		}
		if (pinName == PinSell) {
			OpenSell();
		}
		_workToDo = 100;
	}

	private void Water() {
		Owner.GetModule<PinModule>().HidePin(PinWater);
		// Sent as a one-element "instances" array. Local timers are changed right away, without
		// waiting for the result.
		_executionBatchManager.LazyBatch
		.AddBatchActionForEntity(this, data.cell_x, data.cell_y,
			new Dictionary<string, object>() { { "action", "accelerateGrowingForMany" }, { "instances", new object[] { new Dictionary<string, object>() { { "id", data.id } } } } },
			null);
		// Restarts the watering cooldown at the template interval times 60, then shortens the
		// remaining growth time by the speed-up times 60.
		data.next_acc_delta_time.Set(template.water_interval * 60);
		data.completion_delta_time.Add(-template.water_speedup * 60);
		if (Template.water_xp > 0) {
			_messageBus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = Template.water_xp, GameCell = Owner.Spatial.Cell });
		}
		// XP is granted locally even when it is zero; the effect is only shown for positive
		// values.
		_userlevel.GrantedXpLocal(Template.water_xp);
		_messageBus.Publish(new ShowEffectMessage(this, EffectType.TimeGainEffect) { Amount = -Template.water_speedup, GameCell = Owner.Spatial.Cell });
		PlaySound("handle_water");
	}

	private void PrepareHarvest() {
		_waitForHarvest = true;
		// Crops leave the field on harvest, so they are marked as being removed at once; trees are
		// not.
		if ((PlantType)template.plant_type == PlantType.CROP) IsRemoving = true;
		Owner.GetModule<PinModule>().HidePin(PinHarvest);
		PlaySound("place_plant");
		// XP is the harvest XP plus per-unit collect XP times quantity; for example 5 + 2 × 3 =
		// 11.
		int xpAmount = Template.harvest_xp + _productManager.GetTemplate((int)Template.product_id).CollectXP*Template.product_quantity;
		if (xpAmount > 0) {
			_messageBus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = xpAmount, GameCell = Owner.Spatial.Cell });
		}
		_userlevel.GrantedXpLocal(xpAmount);
		_messageBus.Publish(new PinClickedMessage(this, Owner, PinHarvest));
		_messageBus.Publish(new HideContextMenuMessage(this, Owner));
	}

	private void Harvest() {
		IProductTemplate p = _productManager.GetTemplateByCardId(CardId);
		// The space check uses the product found through the card id and its size. Without space,
		// nothing is queued and no state changes.
		if (_productManager.HasWarehouseSpace(p.Size, true)) {
			_executionBatchManager.LazyBatch
				.AddBatchActionForEntity(this, data.cell_x, data.cell_y,
				new Dictionary<string, object>() { { "action", "harvestPlant" }, { "id", data.id } },
				null);

			// Local harvest state is set only after the action is queued.
			PrepareHarvest();
		}
	}

	public override void ActionDone(ExecutionBatchResult result) {
		base.ActionDone(result);
		if (result.success && result.action == "harvestPlant") {
			_waitForHarvest = false;
			// The production count drops only after the server confirms. A tree with productions
			// left starts a fresh growth timer of grow_duration times 60; a crop loses all its
			// assigned workers.
			data.productions_left--;
			if (data.productions_left > 0 && ((PlantType)template.plant_type == PlantType.TREE)) {
				data.completion_delta_time.Set(template.grow_duration * 60);
			} else if((PlantType)template.plant_type == PlantType.CROP) {
				var a =Owner.GetModule<WorkingPlaceAssignmentModule>();
				if (a != null) a.UnassignAll();
			}
			_statistics.IncrementStat("plants_harvested", 1);
			_statistics.IncrementStat("productions_collected", 1);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateStatActionMessage(this, "produced", Template.product_id, Template.product_quantity));
			PlantHarvested();
		} else if (result.success && result.action == "accelerateGrowingForMany") {
			_statistics.IncrementStat("plants_watered", 1);
		} else if (result.action == "sellPlant" && result.balance != null && result.balance.BalanceDefault > 0) {
			_messageBus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect) { Amount = result.balance.BalanceDefault, GameCell = Owner.Spatial.Cell });
		}
	}

	public void PlantHarvested() {
		Owner.GetModule<PinModule>().HidePin(PinHarvest);
		// Removes non-tree plants with no productions left from the own instance's entity manager;
		// trees stay so they can be sold.
		if (data.productions_left <= 0 && (PlantType)template.plant_type != PlantType.TREE) {
			ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.RemoveEntity(Owner);
		}
	}

	public override void ActionFailed(ExecutionBatchResult result) {
		// Clearing these flags lets UpdateSimulation show the harvest pin again and keeps the
		// entity from being treated as removed.
		if (result.action == "harvestPlant") {
			IsRemoving = false;
			_waitForHarvest = false;
		}
		base.ActionFailed(result);
	}

	public IPrice GetDirectSellPrice() {
		ICard card = _cardManager.GetCard(Template.card_id);
		// Card benefit times the "plant_sell_factor" constant, cut to an int by the cast.
		var retVal = new VOPrice(0, (int)(card.Price.Benefit * Const.Get("plant_sell_factor")), Currency.Default);
		return retVal;
	}

	public IPrice GetFinishPrice() {
        // Null means there is nothing left to finish.
        if (CompletedGrowth) { return null; }
	    var cap = Const.Get("finish_plant_hour_cap");
        var capIncrease = Const.Get("finish_plant_hour_cap_increase");
        // Remaining seconds rounded up to whole hours; 5400 s is 1.5 h, which becomes 2.
        var hours = Mathf.CeilToInt(data.completion_delta_time.GetRemainingSeconds() / 60f / 60f);
	    var baseOption = _paymentManager.GetBuyOption(BUY_OPTION_FINISH_PLANT);
	    var retVal = new VOPrice()
	    {
            Currency = baseOption.Currency,
            Price = Mathf.CeilToInt(baseOption.Price + (hours/cap)*capIncrease)
        };
	    return retVal;
	}

    public WorkingPlaceType WorkingPlaceType {
		get { return WorkingPlaceType.PLANT; }
	}

	public JobType JobType {
		get { return JobType.Plants; }
	}

	public Cell GetPreviewCell() {
		return Owner.Spatial.Cell;
	}

    /// <summary>
    /// Path group offset by the template id, so each plant template gets its own group number.
    /// </summary>
    public int UsablePathGroups { get { return 10000 + Template.id; } }

	public int WorkingPlaceId { get { return Data.id; } }

	public HasJobResultType MayAssign(EmployeeDataProvider employee) {
		return HasJobResultType.Accept;
    }

    public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus) {
        return false;
    }

	/// <summary>
	/// The worker count is not limited.
	/// </summary>
	public int MaxWorkers { get { return int.MaxValue; } }

	public bool HasJob(JobType jobType) {
		if (Owner == null) return false;
		// A job exists only while the plant can be watered, so employees stop once it is watered,
		// fully grown or waiting for harvest.
		return jobType == JobType.Plants && CanWater;
	}

	public void DoJob(JobType jobType, float power) {
		if (CanWater) {
			Logger.Log("do plant job", LogLevel.Debug);
			// Example: with power 30, the fourth call takes 10 to −20 and waters the plant.
			_workToDo -= power;
			Logger.Log("work to do left: "+_workToDo, LogLevel.Debug);
			if (_workToDo <= 0) {
				CommitPinAction(PinWater);
			}
		}
	}

	public Cell GetJobDirection(Cell directionFrom) {
		// Reduces the offset to the closest occupied cell to a unit step per axis; from (2,3) to
		// (5,3) gives (1,0).
		var closestCell = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);
		int x = closestCell.X - directionFrom.X;
		int y = closestCell.Y - directionFrom.Y;
		if (x != 0) x = x >= 0 ? 1 : -1;
		if (y != 0) y = y >= 0 ? 1 : -1;
		return Cell.GetCell(x, y);
	}

	public bool AvoidContextMenuWhenHandled { get { return IsRemoving; } }
	/// <summary>
	/// An iterator, so nothing here runs, including the network calculation, until the menu
	/// enumerates the buttons.
	/// </summary>
	public IEnumerable<ContextMenuButtonConfig> GetButtons() {

		_plantNetwork = PlantNetwork.CalcFieldNetwork(this, Owner.EntityManager);
		var toolTipType = "plant";

        yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight, "icon_sell_n", OpenSell, MaySell,
			Loca.Get("tt_context_menu_" + toolTipType + "_inventory_disabled"));

        yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight, "verschieben_n", ContextMenuButtonConfig.BaseButtonType.Move, true, "tt_context_menu_" + toolTipType + "_move");

        yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight, "objekt_drehen", ContextMenuButtonConfig.BaseButtonType.Flip, true, "tt_context_menu_" + toolTipType + "_flip");

        // The "all" buttons are enabled only when the network holds more than this plant alone.
        bool mayHarvestAll = MayHarvest && _plantNetwork.Count() > 1;
        bool mayFertilizeAll = MayFertilize && _plantNetwork.Count() > 1;
        bool maySellAll = !MayFertilize && !MayHarvest && MaySell && _plantNetwork.Count() > 1;

        // Grown plants get harvest-all in the middle-left slot; growing plants use that slot for
        // fertilize-all and also get single fertilize.
        if (CompletedGrowth) {
		    yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, "icon_harvest_all", OnHarvestAll, mayHarvestAll);
		} else {
		    yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_fertilize", OnFertilize, MayFertilize);
		    yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, "icon_fertilize_all", OnFertilizeAll, mayFertilizeAll);
		}

		yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomLeft, "icon_sell_all", OnSellAll, maySellAll);
	}

	public Type GetContextMenu() {
		return typeof(ContextMenuBase);
	}

	public string GetInfo() {
		List<string> s = new List<string>();
		s.Add(GetName());

		// Lines are the name, the remaining time while producing, then for multi-harvest plants
		// the harvested/max count and a finished note once none are left.
		if (Data.UntilCompletion > 0) {
			s.Add(Loca.Get("tt_game_production_building_producing_text", "date", DateUtils.timeSpanString(data.UntilCompletion)));
		}

		if (Template.max_productions > 1) {
			// Harvested count is max minus remaining, turned into a string by appending the empty
			// string.
			s.Add(Loca.Get("tt_harvested_plant", "harvested", (Template.max_productions - Data.productions_left) + string.Empty, "max_production", Template.max_productions + string.Empty));
			if (data.productions_left <= 0) {
				s.Add(Loca.Get("tt_game_animal_produces_finished"));
			}
		}

		return string.Join(Environment.NewLine, s.ToArray());
	}

	public DeltaTime CompletionTime {
		get { return Data.completion_delta_time; }
	}

}
