/*
 * Keeps the upgrade templates and the user's upgrades for every building, decides whether a
 * building may start a given stage, and sends start and instant-finish purchases through the
 * payment manager. Completion is asked of the server through UpgradeService. The response either
 * marks the upgrade finished or replaces its remaining time, publishes change messages, and passes
 * the upgrade to the applier whose type matches. Templates must be set before user upgrades
 * arrive, because SetUserUpgrades and UpgradeChanged look up each upgrade's Template in _upgrades.
 * The class registers itself as a task handler in its constructor and builds tasks for the
 * "upgraded" and "upgradetype" task types.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.Modules.Upgrades.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using System;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Upgrades.Payment;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeManager : InitializableService,
        ITaskHandler, IUpgradeManager
    {
        /// <summary>
        /// Template catalogue, assigned only by SetUpgradeTemplates. It stays null until then, and
        /// HasNextUpgrade and SetUpgradeTemplateForUpgrade read it without a null check.
        /// </summary>
        private VOUpgradeTemplate[] _upgrades;
        /// <summary>
        /// The user's upgrades for all buildings, finished and unfinished. SetUserUpgrades copies
        /// the incoming sequence into a new list, and UpgradeChanged appends to it.
        /// </summary>
        private List<VOUpgrade> _userUpgrades;

        private UpgradeService _service;
        private UpgradePaymentService _paymentService;

		private IPaymentManager _paymentManager;
		private IUserLevelProvider _userlevel;

        /// <summary>
        /// Built in InitializeSelf. ApplyUpgrade picks from it by SupportsType, so each UpgradeType
        /// should match exactly one entry.
        /// </summary>
        private List<IUpgradeApplier> _upgradeAppliers;

		private IInstanceManager _instanceManager;
		

		private ICardManager _cards;

        /// <summary>
        /// Keyed by TaskType. AddTaskStat keeps the first stat for a key and ignores later
        /// duplicates.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;
        private IStatistics _statistics;
        

        /// <summary>
        /// Publishing RegisterTaskHandlerMessage here makes this instance available for CreateTask
        /// and CreateImageProvider before InitializeSelf runs.
        /// </summary>
        public UpgradeManager(IMessageBus bus, UpgradeService service, UpgradePaymentService paymentService, 
			IPaymentManager paymentManager, ICardManager cardManager, 
			IUserLevelProvider userlevel, IStatistics stats)
            : base(bus)
        {
            _service = service;
            _userlevel = userlevel;
            _paymentService = paymentService;
			_paymentManager = paymentManager;
            _statistics = stats;
			_cards = cardManager;
            InitTaskStats();
            _bus.Publish<RegisterTaskHandlerMessage>(new RegisterTaskHandlerMessage(this));
        }

        protected override void InitializeSelf()
        {
            // These handlers are removed in DeInitializeSelf. Without the removal, initialising
            // again would attach them twice, and each server response would then be handled twice.
            _service.assumeUpgradeFinished.OnComplete += assumeUpgradeFinished_OnComplete;
            _service.assumeUpgradeFinished.OnError += assumeUpgradeFinished_OnError;

            _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

            // subscribing the upgrade appliers
            _upgradeAppliers = new List<IUpgradeApplier>()
            {
                new SlotUpgradeApplier(),
                new MaximumUpgradeApplier(),
                new WorkerUpgradeApplier(),
				new EmployeesUpgradeApplier(),
                new WarehouseUpgradeApplier(),
                new PopularityUpgradeApplier()
            };

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _service.assumeUpgradeFinished.OnComplete -= assumeUpgradeFinished_OnComplete;
            _service.assumeUpgradeFinished.OnError -= assumeUpgradeFinished_OnError;
        }

        /// <summary>
        /// Matches the response to a local upgrade by id. An unknown id skips every state change,
        /// but any granted XP is still applied below.
        /// </summary>
        void assumeUpgradeFinished_OnComplete(AssumeUpgradeFinishedResponse response)
        {
            var upgrade = _userUpgrades.Where(each => each.Id == response.UpgradeID).FirstOrDefault();
            if (upgrade != null)
            {
                if (response.Finished)
                {
                    upgrade.Finished = true;
                    
                    // Finds the building entity in the player's own park whose data provider id
                    // matches the upgrade. If none matches, the finished message carries a null
                    // entity.
                    GameEntity entity = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).FirstOrDefault(e => e.GetModule<ParkObjectDataProvider>().Id == upgrade.Building_Instance_Id);

                   
                    _bus.Publish<UpgradeFinishedMessage>(new UpgradeFinishedMessage(this, upgrade, entity));
                    _statistics.IncrementStat("upgrades_used", 1);
                }
                else
                {
                    // If the upgrade is not finished yet, the server's remaining time replaces the
                    // local timer.
                    upgrade.Completion_Delta_Time.Set(response.CompletionDeltaTime);
                }

                // The change message and ApplyUpgrade both run for finished and unfinished results
                // alike. The applier receives the upgrade whatever its Finished flag is.
                _bus.Publish<UpgradeChangedMessage>(new UpgradeChangedMessage(this, upgrade));

                ApplyUpgrade(upgrade);
            }
            if (response.GrantedXP != null)
            {
                _userlevel.GrantedXp(response.GrantedXP);
            }
        }

        private void ApplyUpgrade(VOUpgrade upgrade)
        {
            IEnumerable<IUpgradeApplier> appliers = _upgradeAppliers.Where(each => each.SupportsType(upgrade.Template.Type));

            // If more than one applier matches, an error is logged but the method still goes on
            // with the first in list order: Slot, Maximum, Worker, Employees, Warehouse,
            // Popularity.
            if (appliers.Count() > 1)
            {
                Core.Utils.Logger.Log("Wrong amount of appliers for type " + upgrade.Template.Type + "! There should be only 1 applier for each type", Core.Utils.LogLevel.ERROR);
            }

            if (appliers.Count() == 0)
            {
                Core.Utils.Logger.Log("No Upgradeapplier for " + upgrade.Template.Type + " set", Core.Utils.LogLevel.WARN);
                return;
            }

            // With no matching applier the method has already returned after the warning.
            IUpgradeApplier applier = appliers.FirstOrDefault();
            if (!applier.ApplyUpgrade(upgrade))
            {
                Core.Utils.Logger.Log("upgrade could not be applied", Core.Utils.LogLevel.WARN);
            }
        }

        void assumeUpgradeFinished_OnError(WebError error)
        {
            Core.Utils.Logger.Log("[Upgrades]Error trying to finish upgrade: " + error.message, Core.Utils.LogLevel.ERROR);
        }

        /// <summary>
        /// Does nothing when UpgradePossible is false. This method does not add to _userUpgrades;
        /// the new upgrade has to come in later, for example through UpgradeChanged.
        /// </summary>
        public void StartUpgrade(BuildingDataProvider building, VOUpgradeTemplate template)
        {
            if (UpgradePossible(building, template))
            {
                StartUpgradeRequest request = new StartUpgradeRequest(building, template, _paymentService);
                _paymentManager.ExecuteRequest(request);
            }
        }

        public void AssumeUpgradeFinished(BuildingDataProvider building, VOUpgrade upgrade)
        {
            AssumeUpgradeFinished(building.Id, upgrade.Id);
        }

        /// <summary>
        /// The request goes to the server only when upgradeId is the building's current unfinished
        /// upgrade, so stale or already finished ids are dropped. The result comes back through
        /// assumeUpgradeFinished_OnComplete.
        /// </summary>
        public void AssumeUpgradeFinished(int buildingInstanceId, int upgradeId)
        {
            var upgrade = GetUpgradeForBuilding(buildingInstanceId);
            // Ignored if the building has no unfinished upgrade, because the lookup returns null.
            if (upgrade != null && upgradeId == upgrade.Id)
            {
                _service.AssumeUpgradeFinished(upgradeId);
            }
        }

        public void FinishUpgrade(BuildingDataProvider building, VOUpgrade upgrade)
        {
            VOUpgrade otherUpgrade = GetUpgradeForBuilding(building);
            // Reference comparison: the caller must pass the same object held in _userUpgrades as
            // the building's unfinished upgrade.
            if (upgrade != null && upgrade == otherUpgrade)
            {
                var gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();

				var maxHours = gameConstants.GetNumber("finish_upgrade_hour_cap");
				var additionalPrice = gameConstants.GetNumber("finish_upgrade_hour_cap_increase");
                // Remaining time is rounded up to whole hours, and a missing timer counts as 0
                // hours. For example, 4 h 10 min remaining gives 5.
                float hours = upgrade.Completion_Delta_Time != null ? (float)System.Math.Ceiling(upgrade.Completion_Delta_Time.GetRemainingSeconds() / 60f / 60f) : 0;

				IPrice basePrice =  _paymentManager.GetBuyOption("finish_upgrade_fee");

				// The fee adds one increase per started block of maxHours. With base 10, 5 hours,
				// a cap of 4 and an increase of 3: ceil(5/4) = 2, so the price is 10 + 6 = 16.
				// With 0 hours only the base is charged. The cast to int truncates.
				var price = new VOPrice {
					Price = (int) (basePrice.Price + System.Math.Ceiling(hours / maxHours) * additionalPrice),
					Currency = basePrice.Currency
				};

				BuyFinishUpgradeRequest request = new BuyFinishUpgradeRequest(building, upgrade, price, _paymentService);
				_paymentManager.ExecuteRequest(request);
            }
        }

        public void FinishUpgradeStage(int buildingInstanceId, int stage)
        {
            // Sets only the timer of the first upgrade matching this building and stage to zero;
            // Finished is left unchanged. That upgrade's Completion_Delta_Time must not be null.
            var upgrade = _userUpgrades.Where(each => each.Building_Instance_Id == buildingInstanceId && each.Template.Stage == stage).FirstOrDefault();
            if (upgrade != null)
            {
                upgrade.Completion_Delta_Time.Set(0);
                _bus.Publish<UpgradeChangedMessage>(new UpgradeChangedMessage(this, upgrade));
            }
        }

        public VOUpgradeTemplate[] GetUpgradeTemplates()
        {
            return _upgrades;
        }

        public void SetUpgradeTemplates(VOUpgradeTemplate[] upgrades)
        {
            _upgrades = upgrades;
        }

        public IEnumerable<VOUpgrade> GetUserUpgrades()
        {
            return _userUpgrades;
        }

        public void SetUserUpgrades(IEnumerable<VOUpgrade> userUpgrades)
        {
            _userUpgrades = userUpgrades.ToList();
            _userUpgrades.ForEach(each =>
            {
                SetUpgradeTemplateForUpgrade(each);
            });
        }

        public VOUpgrade GetUpgradeForBuilding(BuildingDataProvider building)
        {
            return GetUpgradeForBuilding(building.Id);
        }

        public VOUpgrade GetUpgradeForBuilding(int buildingInstanceId)
        {
            // Returns the first unfinished upgrade of the building, which callers treat as the one
            // in progress. Returns null when the list is unset or the building has none.
            if(_userUpgrades != null)
                return _userUpgrades.Where(each => each.Building_Instance_Id == buildingInstanceId && each.Finished == false).FirstOrDefault();
            else
                return null;
        }

        public IEnumerable<VOUpgrade> GetUpgradesForBuilding(BuildingDataProvider building)
        {
            return GetUpgradesForBuilding(building.Id);
        }

        public IEnumerable<VOUpgrade> GetUpgradesForBuilding(int buildingInstanceId)
        {
            // A deferred query over the live list, so upgrades added later appear when it is
            // enumerated again.
            if(_userUpgrades != null)
                return _userUpgrades.Where(each => each.Building_Instance_Id == buildingInstanceId);
            else
                return null;
        }

        public bool HasNextUpgrade(int buildingInstanceId, int buildingTemplateId)
        {
            // Compares finished upgrades with the building template's total. For example, 3
            // templates and 2 finished gives true.
            int userUpgradeCount = _userUpgrades.Count(u => (u.Building_Instance_Id == buildingInstanceId) && (u.Finished));
            int upgradeTemplateCount = _upgrades.Count(t => t.Building_id == buildingTemplateId);

            return upgradeTemplateCount > userUpgradeCount;
        }

        public IEnumerable<VOUpgradeTemplate> GetUpgradeTemplatesForBuilding(BuildingDataProvider building)
        {
            if (_upgrades != null)
                return _upgrades.Where(each => each.Building_id == building.Template.id);
            else
                return null;
        }

        public VOUpgradeTemplate GetNextPossibleUpgradeForBuilding(BuildingDataProvider building)
        {
            var upgrades = _userUpgrades.Where(each => each.Building_Instance_Id == building.Id);

            // Takes the highest stage among all of this building's upgrades, in progress ones
            // included. If stage 2 is in progress and templates cover stages 1 to 4, stage 3 is
            // returned; if none are left, null.
            VOUpgrade lastFinishedAtUpgrade = upgrades.OrderByDescending(each => each.Template.Stage).FirstOrDefault();

            int highestStage = 0;
            if (lastFinishedAtUpgrade != null)
            {
                highestStage = lastFinishedAtUpgrade.Template.Stage;
            }

            return GetUpgradeTemplatesForBuilding(building).Where(each => each.Stage > highestStage).OrderBy(each => each.Stage).FirstOrDefault();
        }

        public bool UpgradePossible(BuildingDataProvider building, VOUpgradeTemplate template)
        {
            var upgrades = GetUpgradesForBuilding(building);

            // The list holds every earlier stage that must be finished. For a stage 3 template it
            // holds [2, 1]; for stage 1 it is empty.
            var needStages = new List<int>();
            for (int i = template.Stage - 1; i > 0; i--)
            {
                needStages.Add(i);
            }

            foreach (var upgrade in upgrades)
            {
                // A template the building already has, finished or in progress, can never be
                // started again.
                if (upgrade.Template.Id == template.Id)
                {
                    return false;
                }

                if (upgrade.Finished)
                {
                    needStages.Remove(upgrade.Template.Stage);
                }
            }

            return needStages.Count == 0;
        }

        public VOUpgrade UpgradeChanged(VOUpgrade upgrade)
        {
            var existingUpgrade = _userUpgrades.Where(each => each.Id == upgrade.Id).FirstOrDefault();
            VOUpgrade changedUpgrade = null;
            if (existingUpgrade == null)
            {
                // A new upgrade gets its template resolved, is appended, published and returned.
                existingUpgrade = upgrade;
                SetUpgradeTemplateForUpgrade(upgrade);
                _userUpgrades.Add(existingUpgrade);
                changedUpgrade = existingUpgrade;
            }
            else
            {
                throw new System.NotImplementedException("Upgrade update not implemented yet!");
            }

            _bus.Publish<UpgradeChangedMessage>(new UpgradeChangedMessage(this, existingUpgrade));

            return changedUpgrade;
        }

        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
			ITask task = null;
            if (taskType.Equals("upgraded"))
            {
				task = new Task(target, startCount, startProgress);
				// For "upgraded", param[1] names the building and param[2] must parse as an int,
				// otherwise int.Parse throws. Any other task type returns null.
				task.AddTrigger (new UpgradeTaskTrigger (_bus, param[1], int.Parse (param[2])));
            } 
            else if (taskType.Equals("upgradetype"))
            {
				task = new Task(target, startCount, startProgress);
				task.AddTrigger (new UpgradeTypeTaskTrigger (_bus, param[1]));
            }
            return task;
        }

        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            ITaskAction action = null;
            return action;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            if (taskType.Equals("upgraded") || taskType.Equals("upgradetype"))
            {
                _cards.GetCardIdByCardTypeAndName(CardType.Building, param[1]);
				// The task icon is the Building card whose name is param[1].
				iTask.IconProvider = new Tasks.TaskIconProvider.TaskCardImageProvider(_cards.GetCardIdByCardTypeAndName(CardType.Building, param[1]), _cards);
            }
        }

        private void InitTaskStats()
        {
            _taskStats = new ITaskStat[] {
            }.ToDictionary(each => each.TaskType);
        }

        public void AddTaskStat(ITaskStat stat)
        {
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }

        private void SetUpgradeTemplateForUpgrade(VOUpgrade upgrade)
        {
            // Sets Template to null when no template has this Upgrade_Id.
            var template = _upgrades.Where(each => each.Id == upgrade.Upgrade_Id).FirstOrDefault();
            upgrade.Template = template;
        }
    }
}
