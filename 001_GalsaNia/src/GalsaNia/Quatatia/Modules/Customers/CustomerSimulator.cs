/*
 * Keeps the number of customer entities in the park in line with a target count from the park
 * simulation, and builds statistic-based counting tasks for registered task types.
 * AdvanceSimulation stores the target and UpdateSimulation spawns or removes customers to approach
 * it. A ParkMessage enables spawning and removal, and a de-initialize message disables them and
 * forgets the tracked entities. Spawned entities are added to the entity manager and assigned to
 * the customer manager, and removal reverses both. The visitor cap setting decides whether
 * customers should exist at all.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Settings;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class CustomerSimulator : ITaskHandler, ISimulationListener
    {
        /// <summary>
        /// Last target from AdvanceSimulation; zero until the first call.
        /// </summary>
        private int _targetCustomerCount;

        private CustomerFactory _customerFactory;

        /// <summary>
        /// Spawned customers in creation order; removal always takes index 0, the oldest.
        /// </summary>
        private List<GameEntity> _customerEntities = new List<GameEntity>();

        /// <summary>
        /// Prefab ids, one picked at random for each new customer.
        /// </summary>
        public static readonly string[] gameObjectIds = new[] { "customer_man", "customer_woman" };

        private System.Random _random = new System.Random();

        /// <summary>
        /// Set by any ParkMessage and cleared on de-initialize; while false, spawning and removal
        /// do nothing.
        /// </summary>
        private bool _parkReady;

        private IMessageBus _messageBus;

        private readonly IInstanceManager _instanceManager;
        
        private ParkState _currentState;
        private IStatistics _statistics;
        private ISettingsManager _settings;
        private int _currentCustomers;
        private Dictionary<string, ITaskStat> _taskStats;
        private ICustomerManager _customerManager;

        /// <summary>
        /// When false, UpdateSimulation removes every tracked customer regardless of the target.
        /// </summary>
        public bool ShouldSpawnCustomers 
        {
            get { return _settings.Settings.VisitorCapLevel == VisitorCap.All ||
                    _settings.Settings.VisitorCapLevel == VisitorCap.CustomersOnly;
            }
        }
        

        /// <summary>
        /// Registers with the park simulator, message bus and task factory during construction; the
        /// task stat map is created before the task handler registration, so it exists before any
        /// CreateTask call can arrive.
        /// </summary>
        public CustomerSimulator(
        IMessageBus messageBus, 
        IInstanceManager instanceManager,
        ParkSimulator parkSimulator,
        CustomerFactory customerFactory, 
        IStatistics statistics, 
        ISettingsManager settings, 
        ITaskFactory taskFactory,
        ICustomerManager customerManager)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            parkSimulator.RegisterSimulationListener(this);
            _customerFactory = customerFactory;
            _customerManager = customerManager;
            _settings = settings;
            _statistics = statistics;
            _messageBus.Subscribe<ParkMessage>(OnParkMessage);
            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeMessage);
            InitTaskStats();
            taskFactory.RegisterTaskHandler(this);
        }

        private void OnParkMessage(ParkMessage message)
        {
            _parkReady = true;
        }

        /// <summary>
        /// Forgets tracked customers without calling the entity manager or the customer manager.
        /// </summary>
        private void OnDeInitializeMessage(DeInitializeApplicationMessage message)
        {
            _parkReady = false;
            _currentCustomers = 0;
            _customerEntities.Clear();
        }

        /// <summary>
        /// Advances simulation.
        /// </summary>
        /// <param name="state">Park state.</param>
        public void AdvanceSimulation(ParkState state)
        {
            _targetCustomerCount = state.TargetCustomerCount;
            _currentState = state;
        }

        /// <summary>
        /// Updates the simulation.
        /// </summary>
        public void UpdateSimulation()
        {
            // Starts from removing all customers, used when the cap forbids them. If allowed, the
            // gap to the target is used, but growth is limited to one per update once any customer
            // exists: target 5 with 0 customers spawns 5, with 2 customers spawns 1, and target 1
            // with 3 customers removes 2.
            int customerDifference = -_customerEntities.Count;
            if (ShouldSpawnCustomers)
            {
                customerDifference = _targetCustomerCount - _customerEntities.Count;
                if (customerDifference > 0 && _customerEntities.Count > 0)
                {
                    customerDifference = 1;
                }
            }

            if (customerDifference > 0)
            {
                for (int i = 0; i < customerDifference; i++)
                {
                    SpawnCustomer();
                }
            }
            else
            {
                // A zero difference runs no iterations; a negative one removes that many from the
                // front of the list.
                for (int i = 0; i < Math.Abs(customerDifference); i++)
                {
                    DeSpawnCustomer();
                }
            }
            _currentCustomers = _targetCustomerCount;
        }

        /// <summary>
        /// Despawns the customer.
        /// </summary>
        private void DeSpawnCustomer()
        {
            if (!_parkReady)
            {
                return;
            }
            // Unassigns the oldest customer, removes its entity, then drops it from the list.
            var entity = _customerEntities[0];
            _customerManager.UnassignCustomer(entity.GetModule<CustomerModule>());
            _instanceManager.Own.EntityManager.RemoveEntity(entity);
            _customerEntities.Remove(entity);
        }

        /// <summary>
        /// Spawns the customer.
        /// </summary>
        private void SpawnCustomer()
        {
            if (!_parkReady)
            {
                return;
            }
            
            // The cell is fetched only to check that path cells exist; with none, no customer is
            // made. The factory places the entity separately afterwards.
            var cell = _instanceManager.Own.PathNetwork.GetRandomCell(Paths.PathNetwork.PathGroups.Paths);
            if (cell == null) {
                return;
            }
            var entity = _customerFactory.CreateEntity(GetGameObjectId(), _instanceManager.Own.PathNetwork, null);
            _instanceManager.Own.EntityManager.AddEntity(entity);
            _customerFactory.MoveCharacterToRandomPathCell(entity, Paths.PathNetwork.PathGroups.Paths);
            _customerEntities.Add(entity);
            // Assignment happens after the entity is in the entity manager and the tracked list.
            _customerManager.AssignCustomer(entity.GetModule<CustomerModule>());

        }

        private string GetGameObjectId()
        {
            return gameObjectIds[_random.Next(gameObjectIds.Length)];
        }

        public int CustomerCount
        {
            get { return _customerEntities.Count; }
        }

        /// <summary>
        /// Returns null for task types not added through AddTaskStat; otherwise builds a counting
        /// task whose progress is read from the stat's statistic field, with a trigger on changes
        /// of that statistic.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask customTask = null;
            if (_taskStats.ContainsKey(taskType))
            {
                ITaskStat taskstat = _taskStats[taskType];
                customTask = new CountingTask(target,
                    startCount, 
                    startProgress, 
                    new StatisticTaskProgress(_statistics, taskstat.StatField));
                customTask.AddTrigger(new StatisticChangedTrigger(_messageBus, taskstat.StatField));
            }
            return customTask;
        }

        /// <summary>
        /// No actions or image providers are produced for any task type.
        /// </summary>
        public Tasks.Actions.ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            return null;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
        }

        private void InitTaskStats()
        {
            // Starts empty; task types arrive only through AddTaskStat.
            _taskStats = new ITaskStat[] {
            }.ToDictionary(each => each.TaskType);
        }

        public void AddTaskStat(ITaskStat stat)
        {
            // Duplicate task types are ignored, so the first registered stat stays.
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
    }
}
