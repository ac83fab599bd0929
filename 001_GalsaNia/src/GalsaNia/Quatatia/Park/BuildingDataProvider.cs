/*
 * Backs a park building entity: it holds the building's data and template, takes its services from
 * the service locator, and answers the park's callbacks for simulation ticks, pins, context menus,
 * tooltips, friend jobs and selling. Each simulation tick watches for the moment construction ends
 * so it can unlock park features once, and shows or hides the money and empty-slot pins. Pin taps
 * and context menu buttons lead to money collection, window navigation, paid finishing, upgrades
 * or removal. Collection and removal are queued as batch actions, and ActionDone reacts to their
 * results with statistics and effects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Helper;
using Galsania.Quatatia.Info;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Scripts;

using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Market;
using Galsania.Quatatia.Payment;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using UnityEngine;


namespace GalsaNia.Quatatia.Park
{
  public class BuildingDataProvider : ParkObjectDataProvider<VOBuildingTemplate, VOBuilding>, IContextMenuButtonProvider, IContextMenuProvider, ISimulationListener, IPinActionHandler, IFriendJobProvider, ITimeProvider, IInfoProvider, IEntityClickedModule, ISellable
  {
    /// <summary>
    /// Key for the money statistic; ActionDone increments "collected_money" instead.
    /// </summary>
    private const string STAT_MONEY = "money_collected";

    /// <summary>
    /// Pin type shown on a finished production building with a free slot; a tap on it opens the
    /// production window.
    /// </summary>
    private const string SLOT_EMPTY = "slot_empty";


    public const string MONEY_PIN = "collect";

    public const string WASTE_PIN = "dispose_waste";

    public const string COLLECT_PRODUCTION = "collect_production";

    public const string FINISH_BUILDING = "finish";

    /// <summary>
    /// Public alias of the building record passed to the constructor, alongside the base class's
    /// data.
    /// </summary>
    public VOBuilding _building;

    private IStatistics _statistics;

    private IMessageBus _bus;

    private ParkPaymentService _paymentService;

    private IPaymentManager _paymentManager;

    private IGameConstants _gameConstants;

    private ICardManager _cardManager;

    private IInstanceManager _instanceManager;

    private IUpgradeManager _upgradeManager;

    private IEmployeeManager _employeeManager;

    private ITutorialManager _tutorialManager;

		/// <summary>
		/// Live instance counter: raised in the constructor and lowered only when the finalizer
		/// runs, so it lags behind objects that are no longer used but not yet collected.
		/// </summary>
		public static int InstanceCount;

		/// <summary>
		/// Construction state seen at the previous tick; UpdateSimulation compares it with the
		/// current state to detect the moment construction ends.
		/// </summary>
		bool _lastUnderConstruction;

    /// <summary>
    /// Latches once construction has ended, so the unlock step in UpdateSimulation runs at most
    /// once per instance.
    /// </summary>
    bool _finished;
    public BuildingDataProvider(GameEntity owner, VOBuildingTemplate template, VOBuilding building, ExecutionBatchManager executionBatchManager) : 
      base(owner, template, building, GameEntityTypeZoo.BUILDINGS, executionBatchManager)
    {
      // Action names the base provider uses for its remove, update and create batch requests;
      // ActionDone matches "removeBuilding" against results.
      removalAction = "removeBuilding";
      updateAction = "updateBuilding";
      createAction = "createBuilding";

			BuildingDataProvider.InstanceCount++;
      _statistics = ServiceLocator.Instance.GetService<IStatistics>();
      _bus = ServiceLocator.Instance.GetService<IMessageBus>();
      _paymentService = ServiceLocator.Instance.GetService<ParkPaymentService>();
			_paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
      _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
      _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
      _cardManager = ServiceLocator.Instance.GetService<ICardManager>();
      _upgradeManager = ServiceLocator.Instance.GetService<IUpgradeManager>();
      _userlevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();
      _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
      _tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();

			// Seeds the previous state so a building loaded already finished never counts as just
			// finished.
			_lastUnderConstruction = data.UnderConstruction;

			_building = building;
			// A building still under construction keeps the base default sound until OnFinish
			// switches it to the template's object type.
			if (building.Completed)
			{
				_defaultSound = template.game_object_type;
			}
    }

    ~BuildingDataProvider()
    {
			BuildingDataProvider.InstanceCount--;
    }

    public void UpdateSimulation()
    {
			// Fires on the single tick where the building goes from under construction to built.
			// Example: previous state true, current false, latch unset; the flags are set and the
			// latch is stored, so later ticks skip this block.
			if (!_finished && _lastUnderConstruction && !data.UnderConstruction)
			{
				_finished = true;

				// Administration, breeding and transport each enable the matching capability on
				// the player's own park data; farmhouse passes the outer check but sets no flag.
				if (this.BuildingType == BuildingType.ADMINISTRATION || this.BuildingType == BuildingType.BREEDING || this.BuildingType == BuildingType.TRANSPORT || this.BuildingType == BuildingType.FARMHOUSE)
				{

					if (this.BuildingType == BuildingType.ADMINISTRATION)
					{
						_instanceManager.Own.ParkManager.ParkData.CanAdminister = true;
					}

					if (this.BuildingType == BuildingType.BREEDING)
					{
						_instanceManager.Own.ParkManager.ParkData.CanBreed = true;
					}

					if (this.BuildingType == BuildingType.TRANSPORT)
					{
						_instanceManager.Own.ParkManager.ParkData.CanTrade = true;
					}
				}
			}
			// Stored after the check so the next tick compares against this tick's state.
			_lastUnderConstruction = data.UnderConstruction;

      // Any positive stored money shows the collect pin on every tick; CollectMoney hides it and
      // resets the money to zero.
      if(data.money > 0)
      {
        Owner.GetModule<PinModule>().ShowPin(new PinConfig(MONEY_PIN){ IconPath = "Pins/pin_icon_get_money",  Depth = 1}, 1);
      }

      // The empty-slot pin needs the named tutorial done, a free production slot and a completed
      // building; when any of these fails, a visible pin is hidden again.
      if(_tutorialManager.IsTutorialFinished("tutorial_013") && HasEmptySlot() && data.Completed)
      {
        PinConfig pin = new PinConfig(SLOT_EMPTY){PrefabId = "Production", IconPath = "Pins/pin_icon_moon", Depth = 1};

        Owner.GetModule<PinModule>().ShowPin(pin, 1);
      }
      else if(IsPinVisible(SLOT_EMPTY))
      {
        Owner.GetModule<PinModule>().HidePin(SLOT_EMPTY);
      }

    }

    /// <summary>
    /// Only warehouses offer a job to friends; the job plays the water effect and sound when it
    /// runs. Other building types yield an empty sequence.
    /// </summary>
    public IEnumerable<FriendTask> GetPotentialFriendJobs()
    {
		  if(this.BuildingType == BuildingType.WAREHOUSE)
			{
        yield return new FriendTask("water_plants", Owner, ServiceLocator.Instance.GetService<IMessageBus>(), new EffectConfig(){EffectType = EffectType.PinEffectWater}, PlayWaterSound);
      }
    }

    private void PlayWaterSound()
    {
      PlaySound("handle_water");
    }

    /// <summary>
    /// True only for production buildings that have a slot able to produce with no conversion
    /// running. A missing production module gives false, and any exception from the slot query is
    /// also treated as false.
    /// </summary>
    bool HasEmptySlot()
    {
      if(this.BuildingType != BuildingType.PRODUCTION)
      {
        return false;
      }

      ProductionEntityModule production = Owner.GetModule<ProductionEntityModule>();

      try
      {
        bool has = production != null && production.ProductionSlots.Where(each => each.MayProduce && each.ProductConversion == null).Any();
        return has;
      }
      catch(Exception)
      {
        return false;
      }
    }

    public void AdvanceSimulation(ParkState state)
    {
    }

    /// <summary>
    /// Maps a tapped pin to its action; unknown pin names do nothing.
    /// </summary>
    public void CommitPinAction(string pinName)
    {
      switch (pinName)
      {
        case MONEY_PIN:
          CollectMoney();
          break;
        case COLLECT_PRODUCTION:
          PlaySound("collect_resource");
          break;

        case FINISH_BUILDING:
          PlaySound(FINISH_BUILDING);
          break;

        case SLOT_EMPTY:
          if(Owner.HasModule<ProductionEntityModule>())
          {
            // Opens the production window in production state for this entity's own provider.
            _bus.Publish(new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(Owner.GetModule<BuildingDataProvider>(), BaseWindow.WindowState.Production)));
          }
          break;
        default:
          break;
      }
    }

		/// <summary>
		/// Hides the money pin with a gain effect, shows the amount, and queues a lazy
		/// "collectBuilding" batch action. The local money is then zeroed at once without waiting
		/// for the server result. The shown amount is integer division after flooring cents: money
		/// 12.345 gives floor(1234.5) = 1234, and 1234 / 100 = 12.
		/// </summary>
		public void CollectMoney()
    {
      Owner.GetModule<PinModule>().HidePin(BuildingDataProvider.MONEY_PIN, new EffectConfig(){EffectType = EffectType.MoneyGainEffect, EffectColor = Color.yellow});
      PlaySound("collect_money");

      _bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect){GameCell = Owner.GetModule<PinModule>().GetPinCell(), Amount =  (int)Math.Floor(data.money * 100) / 100});

      Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("action", "collectBuilding");
			parameters.Add("id", data.id);

      _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, parameters, null);
			
      data.money = 0;
    }
		  
		/// <summary>
		/// Runs after a batch result; the base handling comes first, then a collect result bumps a
		/// statistic and a removal result closes the context menu.
		/// </summary>
		public override void ActionDone(ExecutionBatchResult result)
		{
			base.ActionDone(result);
			if (result.action == "collectBuilding")
			{
				_statistics.IncrementStat("collected_money", 1);
			}
			else if (result.action == "removeBuilding")
			{
        _bus.Publish(new HideContextMenuMessage(this, Owner));
        // The removal refund is shown only when the result carries a balance with a positive
        // default amount.
        if(result.balance != null && result.balance.BalanceDefault > 0)
        {
          _bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect){GameCell = Owner.Spatial.Cell, Amount = result.balance.BalanceDefault});
        }
			}
        
		}

    public BuildingType BuildingType => template.building_type;

    private bool IsFilledEnoughForPin()
    {
      return data.fillage > template.max_income * 0.7;
    }

    public bool IsPinVisible(string pin)
    {
      return Owner.GetModule<PinModule>().VisiblePins.Any(p => p.PinType == pin);
    }

    /// <summary>
    /// This handler and the three below it open their window through the message bus; the button
    /// argument is not used.
    /// </summary>
    void OpenAdministration(ContextMenuButton button)
    {
      _bus.Publish(new Navigate(this, typeof(EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null));
    }

    void OpenTrade(ContextMenuButton button)
    {
      _bus.Publish(new Navigate(this, typeof(TradeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null));
    }
		
	  void OpenWarehouse(ContextMenuButton button)
		{
			_bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null));
		}

    /// <summary>
    /// Starts the next upgrade the upgrade manager offers for this building.
    /// </summary>
    void OpenUpgradeWarehouse(ContextMenuButton button)
    {
			VOUpgradeTemplate upgradeProduct = _upgradeManager.GetNextPossibleUpgradeForBuilding(this);
      _upgradeManager.StartUpgrade(this, upgradeProduct);
    }

		/// <summary>
		/// Enabled state of the warehouse upgrade button: the user's level must reach the next
		/// upgrade's minimum level.
		/// </summary>
		bool CanUpgradeWarehouse()
		{
			VOUpgradeTemplate upgradeProduct = _upgradeManager.GetNextPossibleUpgradeForBuilding(this);
			return _userlevel.Level.Level >= upgradeProduct.Price.MinLevel;
		}

    void OpenBreeding(ContextMenuButton button)
    {
      _bus.Publish(new Navigate(this, typeof(BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null));
    }

    /// <summary>
    /// Collects only once the stored money reaches one hundred times the template income. Example:
    /// income 5 gives a cap of 500, so money 320 shows the popup instead of collecting.
    /// </summary>
    void OnCollectMoney(ContextMenuButton button)
    {
      if(Owner == null)
      {
        return;
      }

      float profitCap = template.income * 100;
      if (data.money >= profitCap)
      {
        CollectMoney();
      }
      else
      {

        // The localized text carries a '#' marker; the part before it becomes the popup title and
        // the part after it, if present, the content.
        string text = Loca.Get("tt_context_menu_park_collect_money_inactive", "amount", ((int)data.money) + "", "cap", profitCap + "", "extend:", "#");
        string[] splittedText = text.Split('#');

        _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(
            typeof(StandardNotification),
            new NotificationButton[]
            {
              new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")
            }, new StandardNotificationData()
            {
              Title = splittedText[0],
              Content = (splittedText.Length > 1 ? splittedText[1] : string.Empty),
              Icon = "icon_currency_default"
            }
        )));
      }
    }

    /// <summary>
    /// Pays to finish construction at once. The fee is the base finish price plus one increase step
    /// for each started block of hourCap remaining hours.
    /// </summary>
    void OnFinish(ContextMenuButton button)
    {
			if(Owner == null) {
				return;
			}

      PlaySound(FINISH_BUILDING);
      _defaultSound = template.game_object_type;

			float hourCap            = _gameConstants.GetNumber("finish_building_hour_cap");
			float hourCapIncrease    = _gameConstants.GetNumber("finish_building_hour_cap_increase");

			// Remaining time is rounded up to whole hours; no completion time counts as zero
			// hours. Example: 5000 s left gives 1.39 h, rounded up to 2.
			float hourDiff = (data.CompletionTime != null ? (float)Math.Ceiling((data.CompletionTime.GetRemainingSeconds() / 60f / 60f)) : 0);

			IPrice basePrice = _paymentManager.GetBuyOption("finish_building_fee");
			// With 2 hours left and an hour cap of 4, ceil(2/4) = 1, so the price is base + 1 ×
			// increase, in the base option's currency.
			IPrice price 		 = new VOPrice() {
				Price = (int)(basePrice.Price + Math.Ceiling(hourDiff / hourCap) * hourCapIncrease),
				Currency = basePrice.Currency
			 };


      FinishBuildingRequest request = new FinishBuildingRequest(this, price, _paymentService);
      _paymentManager.ExecuteRequest(request);
    }

		/// <summary>
		/// Plays the click sound and returns true only when the park is not the player's own.
		/// </summary>
		public bool EntityClicked(bool ownPark)
		{
			PlaySound();
			return !ownPark;
		}


		/// <summary>
		/// Sell refund: the sum of each upgrade's benefit times the refund factor, each term
		/// truncated to int, in default currency. With no upgrades it is zero.
		/// </summary>
		public IPrice GetDirectSellPrice()
		{
			ICard card = _cardManager.GetCard(Template.card_id);
			VOPrice price = new VOPrice(0, 0, Currency.Default, 0, 0, string.Empty);

			if(Data.Upgrades != null)
			{
				foreach(VOUpgrade upgrade in Data.Upgrades)
				{
					price.Price += (int)(upgrade.Template.Price.Benefit * _gameConstants.GetNumber("building_upgrade_refund_factor"));
				}
			}

			return price;
		}


    /// <summary>
    /// Once removal has been confirmed, clicks skip the context menu.
    /// </summary>
    public bool AvoidContextMenuWhenHandled => IsRemoving;

		void OnRemove(ContextMenuButton button)
		{
			if(Owner == null) {
				return;
			}

			_bus.Publish(new ShowPopupMessage(this, typeof(GalsaNia.Quatatia.Payment.Scripts.DirectSellNotification), new NotificationButton[]
			{
				new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", OnSellConfirmed, true, null, string.Empty)
			}, new GalsaNia.Quatatia.Payment.Scripts.DirectSellNotificationData()
			{
				Entity = this.Owner
			}));
		}

	  /// <summary>
	  /// Frees all assigned workers first, then marks the building as removing and sends the
	  /// removal as an immediate batch action; ActionDone handles the result.
	  /// </summary>
	  void OnSellConfirmed(INotification notification)
		{
      WorkingPlaceAssignmentModule assignmentModule = Owner.GetModule<WorkingPlaceAssignmentModule>();
      if(assignmentModule != null)
      {
        assignmentModule.UnassignAll();
      }

			IsRemoving = true;
      _executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, new Dictionary<string, object>() { { "action", "removeBuilding" }, { "id", data.id } }, null);
		}

    /// <summary>
    /// A building counts as constructing while it is under construction or while the finish pin is
    /// still up. Built buildings get type-specific buttons. A building under construction gets a
    /// paid finish button only while no finish pin is shown. The tooltip prefix follows the same
    /// state.
    /// </summary>
    public IEnumerable<ContextMenuButtonConfig> GetButtons()
    {
			bool constructing = data.UnderConstruction || IsPinVisible(BuildingDataProvider.FINISH_BUILDING);
			string toolTipType = constructing ? "construction" : "building";

			if(!constructing) {
	      if(this.BuildingType == BuildingType.ADMINISTRATION)
	      {
	        yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_administration", OpenAdministration, tooltip: Loca.Get("tt_context_menu_building_admin"));
	      }
	      if(this.BuildingType == BuildingType.TRANSPORT)
	      {
	        yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_trade", OpenTrade, tooltip: Loca.Get("tt_context_menu_building_trade"));
	      }
	      if(this.BuildingType == BuildingType.WAREHOUSE)
	      {
	        yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_warehouse", OpenWarehouse, tooltip: Loca.Get("tt_context_menu_building_trade"));
					yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, "icon_plus", OpenUpgradeWarehouse, CanUpgradeWarehouse(), tooltip: Loca.Get("tt_context_menu_building_trade"));
	      }
			}
			else if(false == IsPinVisible(BuildingDataProvider.FINISH_BUILDING)) {

				float hourCap            = _gameConstants.GetNumber("finish_building_hour_cap");
				float hourCapIncrease    = _gameConstants.GetNumber("finish_building_hour_cap_increase");

				// Same price formula as OnFinish, computed again here so the tooltip shows the
				// amount that would be charged now.
				float hourDiff = (data.CompletionTime != null ? (float)Math.Ceiling((data.CompletionTime.GetRemainingSeconds() / 60f / 60f)) : 0);

				IPrice basePrice = _paymentManager.GetBuyOption("finish_building_fee");
				IPrice price 	 = new VOPrice() {
					Price    = (int)(basePrice.Price + Math.Ceiling(hourDiff / hourCap) * hourCapIncrease),
					Currency = basePrice.Currency
				 };

				yield return new ContextMenuButtonConfig(
					ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft,
					"icon_building_finish",
					OnFinish, 
					tooltip: Loca.Get("tt_context_menu_construction_complete", "amount", "" + price.Price, "currency", Loca.Get("currency_" + price.Currency.ToString().ToLower()))
				);
			}

			// Warehouses and indestructible templates never get the remove button.
			if(!Template.indestructible && BuildingType != BuildingType.WAREHOUSE) {
      	yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight, "einlagern", OnRemove, tooltip: Loca.Get("tt_context_menu_" + toolTipType + "_inventory_disabled"));
			}

      // Move and flip are offered in every state and use built-in button types instead of
      // handlers.
      yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight, "verschieben_n", ContextMenuButtonConfig.BaseButtonType.Move, tooltip: "tt_context_menu_" + toolTipType + "_move");
      yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight, "objekt_drehen", ContextMenuButtonConfig.BaseButtonType.Flip, tooltip: "tt_context_menu_" + toolTipType + "_flip");
    }

    public Type GetContextMenu()
    {
      return typeof(Galsania.Quatatia.Input.Scripts.ContextMenuBase);
    }
		
		/// <summary>
		/// Builds the hover text as newline-joined lines. Completed production buildings list each
		/// unlocked slot and a worker count. Market buildings list each shelf and the cash box.
		/// Some building types add a description line.
		/// </summary>
		public string GetInfo()
		{
			List<string> parts = new List<string>();
			if (Data.Completed)
			{
				ProductionEntityModule production = Owner.GetModule<ProductionEntityModule>();
				if (production != null)
				{
					string slotCountString = string.Empty;
					string slotContentString = string.Empty;
					foreach (IProductionSlot slot in production.ProductionSlots)
					{
            if(slot.Locked)
            {
              continue;
            }
						// Slot labels grow with each unlocked slot: "Slot I", "Slot II", and so
						// on. Locked slots are skipped and add no marker.
						slotContentString = "-";
						slotCountString += "I";
						if (slot.ProductConversion != null)
						{
							// A slot with no completion time counts as finished.
							int remaining = slot.CompletionTime != null ? slot.CompletionTime.GetRemainingSeconds() : 0;
							slotContentString = remaining <= 0 ? Loca.Get("scrolling_text_production_finished") : Loca.Get("tt_finished_in", "production", slot.ProductConversion.ProductResult.Product.Translation, "finished", DateUtils.timeSpanString(remaining));
						}
						parts.Add("Slot " + slotCountString + ": " + slotContentString);
					}

					int workerCount = 0;
					// Workers are counted by scanning every assigned employee and comparing the id
					// of the building provider they work at with this one.
					foreach(IEmployee employee in _employeeManager.GetEmployees().Where(e => e.Assignment != null))
					{
						BuildingDataProvider building = employee.Assignment.Owner.GetModule<BuildingDataProvider>();
						if(building != null && building.Data.id == this.Data.id)
						{
							workerCount += 1;
						}
					}

					parts.Add(Loca.Get("tt_game_production_building_workers", "workers", workerCount + ""));
				}

				MarketEntityModule market = Owner.GetModule<MarketEntityModule>();
				if (market != null)
				{
					string marketHeadline = Loca.Get("market_wares_headline");
					string marketShelfCountString = string.Empty;
					string marketShelfContentString = string.Empty;
					foreach (IMarketShelf shelf in market.Shelves)
					{
						// Shelf labels grow like slot labels, but every shelf is counted; an empty
						// shelf or one with no stock shows "-".
						marketShelfCountString += "I";
						if (shelf.Product != null && shelf.Stock > 0)
						{
							marketShelfContentString = shelf.Stock + "x " + shelf.Product.Translation;
						}
						else
						{
							marketShelfContentString = "-";
						}
						parts.Add(marketHeadline + " " + marketShelfCountString + ": " + marketShelfContentString);
					}
					parts.Add(Loca.Get("market_tooltip_cashBox", "amount", Data.money + ""));
				}
			}
			
			if(ShowInfoDescription())
			{
				parts.Add(Loca.Get(Template.game_object_type + "_description"));
			}

			return string.Join(Environment.NewLine, parts.ToArray());
		}

		public DeltaTime CompletionTime => Data.CompletionTime;

		/// <summary>
		/// Farmhouse, administration, warehouse and transport buildings add their template
		/// description to the hover text.
		/// </summary>
		bool ShowInfoDescription()
		{
			return BuildingType == BuildingType.FARMHOUSE || BuildingType == BuildingType.ADMINISTRATION || BuildingType == BuildingType.WAREHOUSE || BuildingType == BuildingType.TRANSPORT;
		}
  }
}
