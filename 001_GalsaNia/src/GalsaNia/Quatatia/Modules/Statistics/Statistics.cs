/*
 * Keeps a dictionary of named float statistics. It is loaded from cached start data when the
 * service initializes and later updated through UserService callbacks, SetStat and IncrementStat;
 * every single-value change publishes a StatisticChangedMessage. As a task handler it registers
 * itself on the bus, then builds counting tasks whose progress reads one statistic field and
 * advances on that field's change messages. It also builds focus actions that pick a matching
 * entity in the own park, and assigns icons to tasks. Registered action providers answer count
 * queries and receive progress updates. The stat dictionary is null until InitializeSelf, so reads
 * or writes before that fail.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.User;
using System.Linq;
using GalsaNia.Core.Application;
using Galsania.Quatatia.Modules.StartData;

namespace GalsaNia.Quatatia.Modules.Statistics
{
	public class Statistics : InitializableService, IStatistics, ITaskHandler
	{
        UserService _userService;
		/// <summary>
		/// Replaced wholesale by getStatistics_OnComplete, which stores the response dictionary
		/// itself, so individual keys are never merged into an existing set.
		/// </summary>
		Dictionary<string, float> _stats;
		/// <summary>
		/// Kept in registration order. The count queries ask each provider in turn and stop at the
		/// first one whose ProvidesAction returns true.
		/// </summary>
		List<IStatActionProvider> _actionProvider;
		/// <summary>
		/// Maps a task type to the statistic field that drives that task. Filled in the constructor
		/// and extended only through AddTaskStat.
		/// </summary>
		Dictionary<string, ITaskStat> _taskStats;

        /// <summary>
        /// Resolved lazily on the first CreateTaskAction call, not in the constructor.
        /// </summary>
        IInstanceManager _instanceManager;
		StartDataManager _startDataManager;

		public Statistics (UserService userService, IMessageBus bus, StartDataManager startDataManager) : base(bus)
		{
            _userService = userService;
			_startDataManager = startDataManager;
			// Subscribed in the constructor, so UpdateStatActionMessage can arrive before
			// InitializeSelf has loaded any stats.
			_bus.Subscribe<UpdateStatActionMessage>(UpdateStatAction);

			_actionProvider = new List<IStatActionProvider>();

            // The task map is built here, so CreateTask and AddTaskStat work even before
            // InitializeSelf. The created tasks still need _stats loaded once they read their
            // progress.
            InitTaskStats();
		}

		public override InitPriority Priority {
			get {
				return InitPriority.High;
			}
		}

		protected override void DeInitializeSelf ()
		{
			// Detaches the UserService handlers, so a deinitialized service no longer overwrites
			// stats from late responses.
			Unregister ();
		}

		protected override void InitializeSelf ()
		{
			// Handlers are attached before the initial load, so responses to later GetStatistics
			// or GetStatistic requests are picked up.
			Register ();

			_stats = _startDataManager.CachedResponse.User_getStatistics;
			// The cached start data goes through the same handler as a live response. It sets
			// _stats, publishes StatisticsReceivedMessage and marks the service initialized.
			getStatistics_OnComplete(_stats);

            // Published only after _stats has been assigned, so a receiver that creates tasks
            // right away gets tasks whose progress can read loaded values.
            _bus.Publish(new RegisterTaskHandlerMessage(this));
        }

        private void Register()
        {
            _userService.getStatistics.OnComplete += getStatistics_OnComplete;
            _userService.getStatistic.OnComplete += getStatistic_OnComplete;
        }

        private void Unregister()
        {
            _userService.getStatistics.OnComplete -= getStatistics_OnComplete;
            _userService.getStatistic.OnComplete -= getStatistic_OnComplete;
        }

        private void RefreshStatistics()
        {
            // Sends a request only. The result replaces the whole dictionary later, inside
            // getStatistics_OnComplete.
            _userService.GetStatistics();
        }

        /// <summary>
        /// Returns 0 for an unknown field instead of throwing, unlike GetStatValue. For example,
        /// asking for "breed" before any breed value exists gives 0.
        /// </summary>
        public float GetStatistic(string field)
        {
            if (_stats.ContainsKey(field))
            {
                return _stats[field];
            }
            return 0;
        }

        /// <summary>
        /// Adds an ActionProvider to the Statistic service. An ActionProvider is needed to 
        /// give a Task a custom progress check. 
        /// </summary>
        public void AddActionProvider(IStatActionProvider provider)
        {
            // Duplicate registrations are ignored, so one provider appears at most once and is
            // asked at most once per query.
            if (!_actionProvider.Contains(provider))
            {
                _actionProvider.Add(provider);
            }
        }

        /// <summary>
        /// Only the first provider claiming the action answers, even if later providers also claim
        /// it. With no claiming provider the result is 0. The two overloads below follow the same
        /// rule.
        /// </summary>
        public int GetActionAmount(string action, int id)
        {
            foreach (var provider in _actionProvider)
            {
                if (provider.ProvidesAction(action))
                {
                    return provider.GetActionAmount(action, id);
                }
            }
            return 0;
        }

        public int GetActionAmount(string action, IEnumerable<int> ids)
        {
            foreach (var provider in _actionProvider)
            {
                if (provider.ProvidesAction(action))
                {
                    return provider.GetActionAmount(action, ids);
                }
            }
            return 0;
        }

        public int GetActionSetAmount(string action)
        {
            foreach (var provider in _actionProvider)
            {
                if (provider.ProvidesAction(action))
                {
                    return provider.GetActionSetAmount(action);
                }
            }
            return 0;
        }

        /// <summary>
        /// Always publishes a StatisticChangedMessage, even when the value is unchanged.
        /// </summary>
        public void SetStat(string statName, float value)
        {
            setStat(statName, value);
        }

        /// <summary>
        /// A missing stat is treated as 0. For example, with "animals_fed" at 5, adding 2 stores 7.
        /// With no entry yet, adding 2 stores 2. A negative amount lowers the value.
        /// </summary>
        public void IncrementStat(string statName, float amount)
        {
            if (HasStat(statName))
            {
                setStat(statName, _stats[statName] + amount); 
            }
            else
            {
                setStat(statName, amount);
            }
        }

        public bool HasStat(string statName)
        {
            return _stats.ContainsKey(statName);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key. Call HasStat first, or use GetStatistic,
        /// which returns 0 instead.
        /// </summary>
        public float GetStatValue(string statName)
        {
            return _stats[statName];
        }

        public void RefreshStat(string statName)
        {
            // Asynchronous. The new value arrives through getStatistic_OnComplete, which stores it
            // via setStat and so publishes a change message.
            _userService.GetStatistic(statName);
        }


        protected void setStat(string stat, float value)
        {
            // Adds the key or overwrites it. This needs _stats to have been loaded by
            // InitializeSelf.
            _stats[stat] = value;

            notifyStatChanged(stat, value);
        }

        private void notifyStatChanged(string stat, float newValue)
        {
            _bus.Publish(new StatisticChangedMessage(this, stat, newValue));
        }

        #region UserService messages
        private void getStatistics_OnComplete(Dictionary<string, float> response)
        {
            // No per-key StatisticChangedMessage is sent for the replaced values. Listeners that
            // cache values must react to StatisticsReceivedMessage instead.
            _stats = response;

            _bus.Publish(new StatisticsReceivedMessage(this));

            IsInitializedSelf = true;
        }

        private void getStatistic_OnComplete(GetStatisticResponse response)
        {
            setStat(response.Field, response.Value);
        }

        private void UpdateStatAction(UpdateStatActionMessage message)
        {
            // Unlike the count queries, every provider that claims the action gets the progress,
            // not just the first one.
            foreach (var provider in _actionProvider)
            {
                if (provider.ProvidesAction(message.Action))
                {
                    provider.ProgressAction(message.Action, message.Data, message.Progress);
                }
            }

            // Also marks the service initialized, even when stats have not been loaded yet.
            IsInitializedSelf = true;

            //Publish: got new StatActionInfo
            //EventTasks will be refreshed
            _bus.Publish(new StatActionChangedMessage(this, message.Action));
        }


        #endregion

        /// <summary>
        /// Creation of a new <paramref name="taskType"/> task. 
        /// <paramref name="param"/> can be used to parse dynamic task type parameters. 
        /// Progress, Target and Completed can be added after the Task has been created.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask task = null;

            // An unknown task type returns null, so callers must handle a missing task. For
            // example, "feed" maps to animals_fed. The task counts toward target, its progress
            // reads that field, and its trigger listens for changes to that same field.
            if (_taskStats.ContainsKey(taskType))
            {
                ITaskStat stat = _taskStats[taskType];
                task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(this, stat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_bus, stat.StatField));
            }

            return task;
        }

        /// <summary>
        /// Creates a TaskAction. Example: ShowPin: Shakes the Pin above a house when a user is clicking it. 
        /// StartPuzzle: Starts a puzzle. 
        /// </summary>
        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            // Searches only _instanceManager.Own. When no branch finds a matching entity, the
            // method returns null, and the task has no focus action.
            ITaskAction action = null;

            if(_instanceManager == null)
            {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }

            GameEntity entity = null;

            if (taskType == "clean" || taskType == "entertain" || taskType == "feed")
            {
                var animals = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
                foreach (var animal in animals)
                {
                    var dataProvider = animal.GetModule<AnimalDataProvider>();
                    // A clean task picks the first animal that may handle its "care" need, and a
                    // feed task picks the first animal that may handle its "food" need. Any other
                    // type leaves entity null.
                    if ((taskType == "clean" && dataProvider.MayHandleNeed("care")) || (taskType == "feed" && dataProvider.MayHandleNeed("food")))
                    {
                        entity = animal;
                        break;
                    }
                }
            }

            if(taskType == "collect" || taskType == "accel")
            {
                var buildings = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
                
                foreach(var building in buildings)
                {
                    var dataProvider = building.GetModule<BuildingDataProvider>();

                    // A collect task needs the building's "collect" pin to be visible. An accel
                    // task needs the construction data to allow acceleration. The first building
                    // that qualifies is chosen.
                    if ((taskType == "collect" && dataProvider.IsPinVisible("collect"))
                        || (taskType == "accel" && building.GetModule<GalsaNia.Quatatia.Park.EntityModules.ConstructionModule>().Data.MayAccelerate))
                    {
                        entity = building;
                        break;
                    }
                }
            }

            if(taskType == "water")
            {
                var plants = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.PLANTS);
                
                foreach(var plant in plants)
                {
                    var dataProvider = plant.GetModule<PlantDataProvider>();

                    // The first plant with a job of type Plants is picked for watering.
                    if (taskType == "water" && dataProvider.HasJob(JobType.Plants))
                    {
                        entity = plant;
                        break;
                    }
                }
            }

            if(taskType == "expandenclosures")
            {
                var enclosures = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);

                // Any enclosure will do; the first one returned is used.
                var enclosure = enclosures.FirstOrDefault();
                if(enclosure != null)
                {
                    entity = enclosure;
                }
            }

			if (taskType == "harvest") {
				var plants = _instanceManager.Own.EntityManager.GetEntitiesOfType (GameEntityTypeZoo.PLANTS);

				foreach (var plant in plants) {
					var pin = plant.GetModule<PinModule> ();

					// A harvest task looks for the first plant currently showing a pin of type
					// "fetch_wares". Plants without a pin to show are skipped.
					if (taskType == "harvest" 
						&& pin.PinToShow != null 
                        && pin.PinToShow.PinType == "fetch_wares") {
						entity = plant;
						break;
					}
				}
			}

            if(entity != null)
            {
                // The action smoothly focuses the camera on the chosen entity's cell.
                action = new FocusGameObjectAction(new SmoothFocusMessage(entity.Spatial.Cell, this), _bus);
            }

            return action;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            // Only clean, feed, collect_park, expand, expandenclosures and playedinrow set an
            // icon. The collect, accel, emptycans, removetrash and water branch, like any unlisted
            // type, leaves the task's IconProvider unchanged.
            if (taskType == "clean")
            {
                iTask.IconProvider = new TaskIconImageProvider("care");
            }
            else if (taskType == "feed")
            {
                iTask.IconProvider = new TaskIconImageProvider("feed");
            }
            else if (taskType == "collect" || taskType == "accel" || taskType == "emptycans" || taskType == "removetrash" || taskType == "water")
            {
            }
            else if (taskType == "collect_park")
            {
                iTask.IconProvider = new TaskIconImageProvider("icon_currency_normal");
            }
            else if (taskType == "expand")
            {
                iTask.IconProvider = new TaskIconImageProvider("icon_zoo_expand");
            }
            else if (taskType == "expandenclosures")
            {
                iTask.IconProvider = new TaskIconImageProvider("icon_enclosure_expand");
            }
            else if (taskType == "playedinrow")
            {
                iTask.IconProvider = new TaskIconImageProvider("icon_time");
            }
        }

        private void InitTaskStats()
        {
            // ToDictionary throws on a repeated TaskType, so each task type may appear only once
            // in this list. "grown" and "played" use literal field names that have no
            // StatisticTypes constant.
            _taskStats = new ITaskStat[] {
                new TaskStat("collect_park", StatisticTypes.COLLECTED_MONEY_PARK),
                new TaskStat("expand", StatisticTypes.ZOO_EXTENSIONS),
                new TaskStat("playedinrow", StatisticTypes.PLAYED_IN_ROW),
                new TaskStat("trade", StatisticTypes.TRADED),
                new TaskStat("accel", StatisticTypes.ACCELERATED_BUILDINGS),
                new TaskStat("expandenclosures", StatisticTypes.ENCLOSURE_EXTENSIONS),
                new TaskStat("feed", StatisticTypes.ANIMALS_FED),
                new TaskStat("clean", StatisticTypes.ANIMALS_CLEANED),
                new TaskStat("entertain", StatisticTypes.ANIMALS_ENTERTAINED),
                new TaskStat("water", StatisticTypes.PLANTS_WATERED),
                new TaskStat("breed", StatisticTypes.BREED),
                new TaskStat("grown", "grown"),
                new TaskStat("played", "played_days"),
                new TaskStat("harvest", StatisticTypes.PLANTS_HARVESTED),
                new TaskStat("openbooster", StatisticTypes.BOOSTERS_OPENED),
                new TaskStat("charge_care", StatisticTypes.CHARGED_CARE),
                new TaskStat("charge_food", StatisticTypes.CHARGED_FOOD),
                new TaskStat("upgrade", StatisticTypes.UPGRADES_USED),
                new TaskStat("animal_instant_finish", StatisticTypes.ANIMALS_INSTANTLY_FINISHED),
                new TaskStat("plant_instant_finish", StatisticTypes.PLANTS_FERTILIZED),
                new TaskStat("servecustomers", StatisticTypes.CUSTOMER_TASKS_FULFILLED),
                new TaskStat("collectmoney", StatisticTypes.COLLECTED_MONEY),
                new TaskStat("sellanimal", StatisticTypes.ANIMALS_SOLD),
            }.ToDictionary(each => each.TaskType);
        }

        public void AddTaskStat(ITaskStat stat)
        {
            // The first registration for a task type wins. Later stats with the same TaskType are
            // silently ignored.
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
    }
}
