/*
 * Keeps the park's spawned visitor entities in line with the simulator's target count and spreads
 * need bubbles across those visitors. AdvanceSimulation receives each park state, stores its
 * targets, updates the visitor statistics and rebalances bubbles. UpdateSimulation then moves the
 * entity count toward the capped target, adding at most three visitors per call. Spawning and
 * removal only happen after a ParkMessage has arrived; deinitialization blocks them again and
 * clears the tracked lists. The class is also a task handler that turns visitor statistics into
 * counting tasks driven by statistic-changed triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Needs;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorManager : ITaskHandler, ISimulationListener
    {
        public const string STATISTIC_VISITORS_AT_ONCE = "visitors_at_once";
        /// <summary>
        /// Spawned entities are capped at 40 even when the simulator's target is higher.
        /// </summary>
        private const int MaxVisitors = 40;
        private const int MinVisitors = 20;
        /// <summary>
        /// Limits additions per UpdateSimulation call; removals are not limited by this.
        /// </summary>
        private const int MaxParallelSpawns = 3;

        /// <summary>
        /// Taken from the latest park state, and compared with _currentVisitors to detect a rise in
        /// the target.
        /// </summary>
        private int _targetVisitorCount;
        /// <summary>
        /// Holds the previous state's customer count so AdvanceSimulation can tell whether the new
        /// count went up.
        /// </summary>
        private int _currentCustomers;

        /// <summary>
        /// Kept in spawn order, so DeSpawnVisitor always removes the oldest visitor first (index
        /// 0).
        /// </summary>
        private List<GameEntity> _visitorEntities = new List<GameEntity>();
        /// <summary>
        /// Collected from the AgentModule behaviours of each spawned visitor and removed again when
        /// that visitor is despawned; bubble counts and neediest-visitor searches run over this
        /// list only.
        /// </summary>
        private List<INeedProvider> _needProviders = new List<INeedProvider>();
       

        public static readonly string[] gameObjectIds = {
            "visitor_man",
            "visitor_woman"
        };

        private VisitorFactory _visitorFactory;
        private Random _random = new Random();

        private bool _parkReady;
        private IMessageBus _messageBus;

        private readonly IInstanceManager _instanceManager;
        private ParkState _currentState;
        private IStatistics _statistics;
        private ISettingsManager _settings;

        /// <summary>
        /// The target count seen by the previous UpdateSimulation call.
        /// </summary>
        private int _currentVisitors;

        /// <summary>
        /// Maps a task type to the statistic that drives it; built by InitTaskStats and extended by
        /// AddTaskStat.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;

        public VisitorManager(IMessageBus messageBus, IInstanceManager instanceManager, ParkSimulator parkSimulator, VisitorFactory visitorFactory, IStatistics statistics, ISettingsManager settings, ITaskFactory taskFactory)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;

            parkSimulator.RegisterSimulationListener(this);

            _visitorFactory = visitorFactory;

            _settings = settings;

            _statistics = statistics;
            _messageBus.Subscribe<ParkMessage>(OnParkMessage);
            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeMessage);

            // Stats are built before the handler is registered, so the dictionary already exists
            // when the task factory can first call CreateTask.
            InitTaskStats();
            taskFactory.RegisterTaskHandler(this);
        }
        
        public int ChildCount { get; set; }

        public int MenCount { get; set; }
        public int WomenCount { get; set; }
        public int ElderCount { get; set; }

        /// <summary>
        /// Only VisitorCap.All allows spawning; any other setting makes UpdateSimulation remove
        /// every tracked visitor.
        /// </summary>
        public bool ShouldSpawnVisitors
        {
            get
            {
                return _settings.Settings.VisitorCapLevel == VisitorCap.All;
            }
        }

        private void OnParkMessage(ParkMessage message)
        {
            _parkReady = true;
        }

        private void OnDeInitializeMessage(DeInitializeApplicationMessage message)
        {
            // Spawning and removal stay blocked until the next ParkMessage, and the next park
            // starts with no tracked visitors or providers.
            _parkReady = false;
            _currentVisitors = 0;
            _visitorEntities.Clear();
            _needProviders.Clear();
        }


        public void AdvanceSimulation(ParkState state)
        {   
            // The stat is written only on a rise from the previous state. For example, 10 then 12
            // sets it to 12; a following 8 leaves it at 12; a later 10 sets it to 10.
            if (_currentCustomers < state.TargetCustomerCount)
            {
                _statistics.SetStat(STATISTIC_VISITORS_AT_ONCE, state.TargetCustomerCount);
            }

            _targetVisitorCount = state.TargetVisitorCount;
            _currentCustomers = state.TargetCustomerCount;
            // UpdateAllNeeds reads _currentState, so the state must be stored before the needs are
            // rebalanced.
            _currentState = state;
            
            UpdateAllNeeds();
            UpdateRelativeHappiness();
            // Adds this state's arrivals to the running "visitors" total that visitorstotal tasks
            // read.
            _statistics.IncrementStat("visitors", state.ParkStateData.new_visitors);
        }

        private INeedProvider UpdateRelativeHappiness()
        {
            INeedProvider curProvider = _needProviders.Count > 0 ? _needProviders[0] : null;

            var numGivenUp = _needProviders.Count;
            var ratio = (_visitorEntities.Count > 0) ? (numGivenUp / (float)_visitorEntities.Count) : 0.0f;
            var numSad = (int)Math.Ceiling(_currentState.SadCount * ratio);
            var numNeutral = (int)Math.Ceiling(_currentState.NeutralCount * ratio);
            var numHappy = (int)Math.Ceiling(_currentState.HappyCount * ratio);
            
            return curProvider;
        }


        private void UpdateAllNeeds()
        {
            UpdateNeed(JobType.Food);
            UpdateNeed(JobType.Enclosures);
        }

        /// <summary>
        /// Moves at most one bubble per call toward the normalized count. For example, with a
        /// target of 3 and 1 bubbled, one more provider gets the bubble; later calls from spawns,
        /// despawns and states close the rest of the gap.
        /// </summary>
        private void UpdateNeed(JobType need)
        {
            // The number of providers that should show this need, computed by the park state from
            // the current provider count.
            var normalizedCount = _currentState.GetNormalizedNeedCount(need, _needProviders.Count);
            var bubbledVisitors = CountBubbledVisitors(need);
            INeedProvider targetProvider;
            if (bubbledVisitors < normalizedCount)
            {
                // Providers for which HasTargetNeed is true are skipped. The result is null when
                // all are skipped or the list is empty.
                targetProvider = GetMostNeedyProvider(need, true);
                if (targetProvider != null)
                {
                    targetProvider.BubbleNeed = need;
                }
            }
            if (bubbledVisitors > normalizedCount)
            {
                // Only a provider currently showing this need is picked, so bubbles for other
                // needs are kept.
                targetProvider = _needProviders.FirstOrDefault(provider => provider.BubbleNeed == need);
                if (targetProvider != null)
                {
                    
                    targetProvider.BubbleNeed = null;
                }
            }
        }

        /// <summary>
        /// Returns the AgentModule of the neediest provider's owner entity, or null when no
        /// provider qualifies.
        /// </summary>
        public AgentModule GetMostNeedyVisitor(JobType need, bool ignoreBubbled)
        {
            var result = GetMostNeedyProvider(need, ignoreBubbled);
            return result != null ? result.Owner.GetModule<AgentModule>() : null;
        }

        private INeedProvider GetMostNeedyProvider(JobType need, bool ignoreBubbled)
        {
            // Keeps the highest need value; starting at -1 means any value
            // of 0 or more can be picked.
            float highestNeed = -1;
            INeedProvider neediestProvider = null;
            foreach (var provider in _needProviders)
            {
                if (ignoreBubbled && provider.HasTargetNeed())
                {
                    continue;
                }
                var providerNeedValue = provider.GetNeedValue(need);
                // The comparison is strict, so when values tie the provider that comes first in
                // the list wins.
                if (providerNeedValue > highestNeed)
                {
                    highestNeed = providerNeedValue;
                    neediestProvider = provider;
                }
            }
            return neediestProvider;
        }

        private int CountBubbledVisitors(JobType need)
        {
            var count = 0;
            foreach (var provider in _needProviders)
            {
                if (provider.BubbleNeed == need)
                {
                    count++;
                }
            }
            return count;
        }

        
        /// <summary>
        /// For example, with a target of 50 and 38 entities: min(50, 40) − 38 = 2, then min(2, 3) =
        /// 2 spawns. With a target of 10 and 20 entities, diff is −10, so ten visitors are removed
        /// in one call.
        /// </summary>
        public void UpdateSimulation()
        {
          
            var diff = -_visitorEntities.Count;
            if (ShouldSpawnVisitors)
            {
                diff = Math.Min(_targetVisitorCount, MaxVisitors) - _visitorEntities.Count;
                diff = Math.Min(diff, MaxParallelSpawns);
            }


            if (diff > 0)
            {
                for (var i = 0; i < diff; i++)
                {
                    SpawnVisitor();
                }
            }
            else
            {
                // A negative diff removes that many visitors; a diff of 0 does nothing in either
                // branch.
                for (var i = 0; i < Math.Abs(diff); i++)
                {
                    DeSpawnVisitor();
                }
            }


            // Publishes once per call whenever the target rose since the last call, whether or not
            // the spawns succeeded.
            if (_targetVisitorCount - _currentVisitors > 0)
            {
                _messageBus.Publish(new VisitorEnteredMessage(this));
            }

            _currentVisitors = _targetVisitorCount;
        }

        private void DeSpawnVisitor()
        {
            if (!_parkReady)
            {
                return;
            }

            // The oldest tracked visitor goes first.
            var visitor = _visitorEntities[0];

            var agents = visitor.GetModule<AgentModule>();
            foreach (var behaviour in agents.Behaviours)
            {
                if (behaviour is INeedProvider)
                {
                    // Providers are dropped before UpdateAllNeeds so the departing visitor's
                    // bubble is no longer counted when bubbles are rebalanced.
                    _needProviders.Remove(behaviour as INeedProvider);
                }
            }
            UpdateAllNeeds();

            _instanceManager.Own.EntityManager.RemoveEntity(visitor);
            _visitorEntities.Remove(visitor);
        }

        private void SpawnVisitor()
        {
            // The factory places visitors on the path network, so nothing is spawned while the
            // park isn't ready or no path cell exists.
            if (!_parkReady || _instanceManager.Own.PathNetwork.GetRandomCell() == null)
            {
                return;
            }

            var visitor = _visitorFactory.CreateEntity(GetGameObjectId(), _instanceManager.Own.PathNetwork, null);
            _instanceManager.Own.EntityManager.AddEntity(visitor);

            _visitorFactory.MoveCharacterToRandomPathCell(visitor, -100);

            _visitorEntities.Add(visitor);

            var agents = visitor.GetModule<AgentModule>();
            foreach (var behaviour in agents.Behaviours)
            {
                if (behaviour is INeedProvider)
                {
                    // Registers the new visitor's providers so UpdateAllNeeds can give them
                    // bubbles right away.
                    _needProviders.Add(behaviour as INeedProvider);
                }
            }
            UpdateAllNeeds();
        }

        /// <summary>
        /// Picks an id uniformly from gameObjectIds and updates the matching counter. "woman" is
        /// checked before "man" because "visitor_woman" also contains "man".
        /// </summary>
        private string GetGameObjectId()
        {
            var result = gameObjectIds[_random.Next(gameObjectIds.Length)];

            if (result.Contains("woman"))
            {
                WomenCount++;
            }
            else if (result.Contains("man"))
            {
                MenCount++;
            }
            else if (result.Contains("girl") || result.Contains("boy"))
            {
                ChildCount++;
            }
            else
            {
                ElderCount++;
            }

            return result;
        }

        public int VisitorCount
        {
            get
            {
                return _visitorEntities.Count;
            }
        }
            
        /// <summary>
        /// Returns null for task types not in _taskStats. Otherwise it builds a counting task whose
        /// progress reads the mapped statistic and which re-evaluates whenever that statistic
        /// changes.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask task = null;

            if (_taskStats.ContainsKey(taskType))
            {
                var stat = _taskStats[taskType];
                task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, stat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_messageBus, stat.StatField));
            }

            return task;
        }

        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            return null;
        }

        /// <summary>
        /// Only the two built-in task types get an icon; types added through AddTaskStat get none
        /// here.
        /// </summary>
        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            if (taskType == "visitorsonce" || taskType == "visitorstotal")
            {
                iTask.IconProvider = new Tasks.TaskIconProvider.TaskIconImageProvider("visitor_icon");
            }
        }

        private void InitTaskStats()
        {
            // Keyed by TaskType; ToDictionary throws if two entries share a key.
            _taskStats = new ITaskStat[]
            {
                new TaskStat("visitorsonce", "visitors_at_once"),
                new TaskStat("visitorstotal", "visitors")
            }.ToDictionary(each => each.TaskType);
        }

        public void AddTaskStat(ITaskStat stat)
        {
            // A duplicate task type is ignored, so the first registration for a type wins.
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
    }
}
