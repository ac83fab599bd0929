/*
 * Tracks the upgrades of one building entity. It loads them from the upgrade manager, keeps the
 * list current through UpgradeChangedMessage, and takes the current stage as the highest stage
 * among finished upgrades. Each simulation update treats the first unfinished upgrade as running:
 * it finishes one of zero duration at once and shows a finish pin when the remaining time has run
 * out. Tapping the pin asks the manager to finish it. The module also adds an upgrade button to
 * the context menu of production buildings and reports finished upgrades' layers as visual states.
 * UpgradeFinishedMessage carries an upgrade together with its entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.Modules.Upgrades.Payment;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Upgrades.Messages;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeFinishedMessage : MessageBase
    {
        public VOUpgrade Upgrade { get; private set; }
        public GameEntity Entity { get; private set; }

        public UpgradeFinishedMessage(object sender, VOUpgrade upgrade, GameEntity entity) : base(sender)
        {
            Upgrade = upgrade;
            Entity = entity;
        }
    }
}

public class BuildingUpgradeModule : IGameEntityModule, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler, IVisualStateProvider
{
    /// <summary>
    /// The same name is used for the pin config, for HidePin and for the check in CommitPinAction.
    /// </summary>
    private static string PIN_FINISH_UPGRADE = "finish_upgrade";

    public GameEntity Owner { get; set; }
    private PinModule _pm;
    public static VOUpgradeTemplate[] UpgradeTemplates;
    private readonly List<VOUpgrade> _upgrades;
    private VOBuilding _building;
    private BuildingDataProvider _bdp;
    private UpgradeManager _upgradeManager;
   
    /// <summary>
    /// The module is looked up on first access and then cached, so Owner must be set before the
    /// first use.
    /// </summary>
    private PinModule _pinModule
    {
        get
        {
            if (_pm == null)
            {
                _pm = Owner.GetModule<PinModule>();
            }
            return _pm;
        }
    }
    private BuildingDataProvider _dataProvider
    {
        get
        {
            if (_bdp == null)
            {
                _bdp = Owner.GetModule<BuildingDataProvider>();
            }
            return _bdp;
        }
    }
    private readonly PinConfig _pinConfig = new PinConfig(PIN_FINISH_UPGRADE, null, float.PositiveInfinity)
    {
        IconPath = "Pins/pin_icon_finish"
    };

    private IMessageBus _messageBus;
    public VOUpgrade UpgradeRunning { get; private set; }
    public int CurrentUpgradeStage { get; private set; }
    /// <summary>
    /// True only for production buildings.
    /// </summary>
    public bool UsedUpgradeSign
    {
        get
        {
            return _dataProvider.BuildingType == BuildingType.PRODUCTION;
        }
    }
    public BuildingUpgradeModule(IMessageBus messageBus, GameEntity entity, VOBuilding building)
    {
        _building = building;
        // as yields null when the registered IUpgradeManager is not an UpgradeManager; the list
        // then starts empty.
        _upgradeManager = ServiceLocator.Instance.GetService<IUpgradeManager>() as UpgradeManager;
        if (_upgradeManager != null)
        {
            var upgrades = _upgradeManager.GetUpgradesForBuilding(building.id);
            if (upgrades != null)
                _upgrades = upgrades.ToList();
        }
        // This fallback means _upgrades is never null after construction.
        if (_upgrades == null)
        {
            _upgrades = new List<VOUpgrade>();
        }
        _upgrades.TrimExcess();
        _messageBus = messageBus;
        Owner = entity;
        // The stage is computed from the initial list before change messages are subscribed to.
        CurrentUpgradeStage = CalculateCurrentStage();
        _messageBus.Subscribe<UpgradeChangedMessage>(OnUpgradesChanged);
    }
    /// <summary>
    /// True if any finished upgrade's template Layer_Name equals state; unfinished upgrades never
    /// count.
    /// </summary>
    public bool HasVisualState(string state)
    {
        for(int i = 0; i < _upgrades.Count; i++)
        {
            if(_upgrades[i].Finished && _upgrades[i].Template.Layer_Name == state)
            {
                return true;
            }
        }
        return false;
    }

    public void CommitPinAction(string pinName)
    {
        if (pinName == PIN_FINISH_UPGRADE)
        {
            // As in UpdateSimulation, the first unfinished upgrade in list order counts as the
            // running one.
            VOUpgrade upgradeRunning = _upgrades.FirstOrDefault((each) =>
            {
                return !each.Finished;
            });

            if (upgradeRunning != null)
            {
                _upgradeManager.AssumeUpgradeFinished(_building.id, upgradeRunning.Id);
            }
        }
    }

    public void AdvanceSimulation(ParkState state)
    {

    }


    public void UpdateSimulation()
    {
        // Destructed entities return early and leave the pin as it was.
        if (Owner.CurrentState == GameEntityState.DESTRUCTED)
            return;
        bool showPin = false;
        UpgradeRunning = _upgrades.FirstOrDefault((each) =>
        {
            return !each.Finished;
        });
        // An upgrade marked WaitingForCompletion is skipped, so the pin is hidden while the flag
        // is set.
        if (UpgradeRunning != null && !UpgradeRunning.WaitingForCompletion)
        {
            // An upgrade with a duration of 0 seconds is finished through the manager and never
            // shows a pin.
            if (UpgradeRunning.Template.Upgrade_Duration.TotalSeconds == 0)
            {
                _upgradeManager.AssumeUpgradeFinished(_building.id, UpgradeRunning.Id);
            }
            else if (UpgradeRunning.Completion_Delta_Time.GetRemainingSeconds() <= 0)
            {
                showPin = true;
            }
        }

        if (showPin)
        {


            // ShowPin is called on every update while time is up; in every other case, including
            // no running upgrade, the pin is hidden.
            _pinModule.ShowPin(_pinConfig, 1);
        }
        else
        {
            _pinModule.HidePin(PIN_FINISH_UPGRADE);
        }
    }


    public IEnumerable<ContextMenuButtonConfig> GetButtons()
    {
        // A building under construction, or one showing its "finish" pin, gets no upgrade button;
        // non-production buildings yield an empty sequence.
        bool constructing = _dataProvider.Data.UnderConstruction || _dataProvider.IsPinVisible("finish");
        if (!constructing && _dataProvider.BuildingType == BuildingType.PRODUCTION)
        {
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_upgrade", OpenUpgrades, true, Loca.Get("tt_context_menu_production_upgrade"));
        }
        else
        {
            yield break;
        }
    }

    private void OnUpgradesChanged(UpgradeChangedMessage msg)
    {
        // Messages about other buildings are ignored. An upgrade the list already contains, by
        // VOUpgrade's equality, is not added again, but the stage is still recalculated.
        if (msg.Upgrade.Building_Instance_Id == _building.id)
        {
            if (!_upgrades.Contains(msg.Upgrade))
            {
                _upgrades.Add(msg.Upgrade);
            }
            CurrentUpgradeStage = CalculateCurrentStage();
        }


    }

    private int CalculateCurrentStage()
    {
        IEnumerable<VOUpgrade> finishedUpgrades = _upgrades.Where((each) =>
        {
            return each.Finished == true;
        });

        // Finished upgrades of stages 1 and 2 give stage 2; no finished upgrades give 0.
        return finishedUpgrades.Count() > 0 ? finishedUpgrades.Max((each) => { return each.Template.Stage; }) : 0;

    }


    public VOUpgrade GetRunningUpgrade()
    {
        return _upgrades.FirstOrDefault((each) =>
        {
            return !each.Finished;
        });
    }
    private void OpenUpgrades(ContextMenuButton button)
    {
        // Opens the production window for this building in its upgrade state.
        _messageBus.Publish<Navigate>(new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(_dataProvider, BaseWindow.WindowState.Upgrade), true));
    }

}
