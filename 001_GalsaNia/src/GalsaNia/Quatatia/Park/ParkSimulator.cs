/*
 * Keeps a local copy of the park state in step with the server and pushes it to the park's
 * simulation modules. A frame-driven update fires a game tick about every 3 seconds and a server
 * refresh once at least 60 simulated seconds have passed. The refresh response is stored in a
 * shared ParkState, handed to the park manager and every registered listener, and then used to
 * replay work that employees did while the player was away: watering plants, and feeding and
 * cleaning animals in enclosures. Ticking starts only once two initialization messages have set
 * the completion flag and the backend notification manager has reported itself initialized.
 */
using System.Collections.Generic;
using System;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Application;
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Plants;
using UnityEngine;
using GalsaNia.Core.Service;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Quatatia.Modules.Notifications;
namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// This class "simulates" the park by advancing the state and
    /// periodically refreshing it.
    /// </summary>
    public class ParkSimulator : InitializableService, IUpdatable
    {
        #region fields

        /// <summary>
        /// The one ParkState instance that every refresh overwrites and that GetCurrentParkState
        /// hands out, so callers holding it see later data.
        /// </summary>
        private ParkState _mainParkState;
        private ParkService _parkService;
        private readonly IInstanceManager _instanceManager;

        /// <summary>
        /// Seconds gathered toward the next game tick; the excess over 3 carries into the next
        /// interval.
        /// </summary>
        private float _gameTickDelta;
        /// <summary>
        /// Starts above both the 60-second refresh threshold and the 120-second employee threshold,
        /// so the first refresh also sends employee networks.
        /// </summary>
        private float _simTickDelta = 300f;

        private HashSet<ISimulationListener> _simulationListeners;
        private bool _initialized;
        /// <summary>
        /// Set only once initialization is complete; TimedUpdate does nothing until this is set.
        /// </summary>
        private bool _completelyInitialized = false;
        private IEmployeeManager _employeeManager;
        private IStatistics _statistics;

        /// <summary>
        /// Written on pause and read on resume to measure how long the game was away.
        /// </summary>
        private DateTime _timePaused;
        private StartDataManager _startDataManager;
        private IInitializer _initializer;
        /// <summary>
        /// The second gate for TimedUpdate, set when the BackendNotificationManager publishes its
        /// InitializedMessage.
        /// </summary>
        private bool _notManagerInitialized;

        #endregion

        #region constructors

        public ParkSimulator(IMessageBus messageBus, ParkService service, IInstanceManager instanceManager,
			IEmployeeManager employeeManager, IStatistics statistics, StartDataManager startDataManager) : base(messageBus)
        {
            _parkService = service;
            _instanceManager = instanceManager;
            _employeeManager = employeeManager;
            _statistics = statistics;
			_startDataManager = startDataManager;
            _mainParkState = new ParkState();
            _simulationListeners = new HashSet<ISimulationListener>();
            // Kept for the simulator's life: a teardown removes the park's entities after the
            // simulator's own teardown.
            messageBus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved);
        }

        #endregion

        #region overrides

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.NORMAL;
            }
        }

        protected override void InitializeSelf()
        {
            // Attached here and removed in DeInitializeSelf, so responses are handled only while
            // the service is initialized.
            _parkService.getParkSimulation.OnComplete += getParkSimulation_OnComplete;
            _parkService.getParkSimulation.OnError += onError;

            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesAddedMessage>(OnEntityAdded));
            AddSubscribtionForCleanup(_bus.Subscribe<GameResumedMessage>(OnGameResumed));
            AddSubscribtionForCleanup(_bus.Subscribe<GamePausedMessage>(OnGamePaused));

            AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));
            AddSubscribtionForCleanup(_bus.Subscribe<CompleteParkHandledMessage>(OnParkInitialized));

            _initializer = ServiceLocator.Instance.GetService<IInitializer>();



            // This subscription is not registered for cleanup, so it stays active after a
            // teardown.
            _bus.Subscribe<InitializedMessage>(OnInitalized);
            

            IsInitializedSelf = true;

        }

        

        /// <summary>
        /// Watches every InitializedMessage, but reacts only to the notification manager's.
        /// </summary>
        private void OnInitalized(InitializedMessage obj)
        {
            if (obj.InitializedObject is BackendNotificationManager)
            {
                _notManagerInitialized = true;
            }
        }

        /// <summary>
        /// Sets the completion flag only if _initialized was already true, that is, if a
        /// park-handled message or an earlier call of this handler came first.
        /// </summary>
        void OnAllInitialized(AllInitializedMessage message)
        {
            if (_initialized)
            {
                _completelyInitialized = true;
            }
            _initialized = true;
        }

        /// <summary>
        /// When this is the first initialization message and the current instance is the player's
        /// own park, it asks for the state at once and marks initialization complete. In either
        /// case it then marks the service as initialized.
        /// </summary>
        void OnParkInitialized(CompleteParkHandledMessage msg)
        {
            if (!_initialized && _instanceManager.Current.IsOwn)
            {
                RefreshMainParkSimulation();
				_completelyInitialized = true;
            }
            _initialized = true;
        }

        /// <summary>
        /// Adds the seconds spent paused to the refresh timer. Even a short absence pushes it past
        /// 60, and an absence over 120 also sends employee networks. Example: timer at 10 and away
        /// 200 s gives 210, so the next update refreshes with employees.
        /// </summary>
        private void OnGameResumed(GameResumedMessage msg)
        {
            if (IsInitialized)
            {
                float timeAway = (float)(DateTime.Now - _timePaused).TotalSeconds;
                Logger.Log("[Game:b]Park Simulator resuming - Getting state from server. Was away for " + timeAway + " seconds");
                _simTickDelta += timeAway;
            }
        }

        private void OnGamePaused(GamePausedMessage msg)
        {
            if (IsInitialized)
            {
                _timePaused = DateTime.Now;
            }
        }

        /// <summary>
        /// Resets all three gates, so ticking stops until initialization messages arrive again.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _parkService.getParkSimulation.OnComplete -= getParkSimulation_OnComplete;
            _parkService.getParkSimulation.OnError -= onError;
           
            _initialized = false;
            _completelyInitialized = false;
            _notManagerInitialized = false;
        }

        #endregion

        #region api

        /// <summary>
        /// The set ignores duplicates, so registering the same module twice changes nothing.
        /// </summary>
        public void RegisterSimulationListener(ISimulationListener module)
        {
            _simulationListeners.Add(module);
        }

        public void DeregisterSimulationListener(ISimulationListener module)
        {
            _simulationListeners.Remove(module);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// Advances both timers only while both gates are set. At most one game tick fires per
        /// call, even if dtime covers several 3-second steps. Returns true in every case.
        /// </summary>
        public bool TimedUpdate(float dtime)
        {
            if ((_completelyInitialized && _notManagerInitialized))
            {
                _gameTickDelta += dtime;
                _simTickDelta += dtime;

                if (_gameTickDelta >= 3f)
                {
                    GameTick();
                    _gameTickDelta -= 3f;
                }

                // No subtraction is needed here, because RefreshMainParkSimulation resets the
                // timer to zero.
                if (_simTickDelta >= 60f)
                {
                    Logger.Log("SIMTICK: " + _simTickDelta);
                    RefreshMainParkSimulation();
                }
            }


            return true;
        }

        /// <summary>
        /// Returns the shared instance, not a copy.
        /// </summary>
        public ParkState GetCurrentParkState()
        {
            return _mainParkState;
        }

        #endregion

        #region updates

        /// <summary>
        /// Listeners are updated before GameTickMessage is published, so subscribers to the message
        /// see the updated modules.
        /// </summary>
        private void GameTick()
        {
            UpdateSimulationListeners();
            _bus.Publish(new GameTickMessage(this));
        }

        /// <summary>
        /// Employee networks are sent only when more than 120 seconds have built up, as after the
        /// first start or a long pause; otherwise null is passed. The timer must be read before it
        /// is reset on the next line.
        /// </summary>
        private void RefreshMainParkSimulation()
        {
            List<EmployeeNetwork> employees = null;
            if (_simTickDelta > 120f)
            {
                employees = GetEmployeeNetworks();
            }
            _simTickDelta = 0;

            // The result arrives later through getParkSimulation_OnComplete, whereas
            // SimTickMessage is published right away, before that response.
            _parkService.GetParkSimulation(employees);
            _bus.Publish(new SimTickMessage(this));
        }

        /// <summary>
        /// Groups employees working on plants by the connected field network of their plant. An
        /// employee whose plant already lies in a collected network of the same plant type joins
        /// it, and any other employee starts a new network. Example: employees 1 and 2 on two
        /// fields of one connected group give one entry listing both employees.
        /// </summary>
        List<EmployeeNetwork> GetEmployeeNetworks()
        {
            List<EmployeeNetwork> networks = new List<EmployeeNetwork>();
            // This query is lazy and runs again on every FirstOrDefault below.
            var allPlants = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.PLANTS).Select(e => e.GetModule<PlantDataProvider>());
            var employeesOnPlants = _employeeManager.GetEmployees().Where(e => e.IsWorking && e.WorkingEntityType == GameEntityTypeZoo.PLANTS);
            foreach (var employee in employeesOnPlants)
            {
                var plant = allPlants.FirstOrDefault(p => p.Id == employee.PlantInstanceId);
                if (plant == null)
                    continue;

                // A network matches only if it has the same plant type and already contains this
                // plant's id.
                var containingNetwork = networks.FirstOrDefault(net =>
                {
                    return net.PlantId == plant.Data.plant_id &&
                        net.Network.Any(entry => entry == plant.Id);
                });
                if (containingNetwork != null)
                {
                    containingNetwork.Employees.Add(employee.Id);
                    continue;
                }

                // Builds the field network for the plant from the own park's entity manager and
                // turns each field into an id and its cell coordinates.
                var network = PlantNetwork.CalcFieldNetwork(plant, _instanceManager.Own.EntityManager);

                List<NetworkEntry> realNetwork = new List<NetworkEntry>();

                network.ToList().ForEach(field =>
                {
                    realNetwork.Add(new NetworkEntry()
                    {
                        Id = field.Data.id,
                        CellX = field.Owner.Spatial.Cell.X,
                        CellY = field.Owner.Spatial.Cell.Y
                    });
                });
                networks.Add(new EmployeeNetwork(new List<int>() { employee.Id }, realNetwork, plant.Data.plant_id));
            }

            return networks;
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Order matters here. The state is stored and given to the park manager and listeners
        /// first, and the absence work then changes plant and animal data on top of it.
        /// </summary>
        private void getParkSimulation_OnComplete(GetParkSimulationResponse result)
        {
            _mainParkState.ParkStateData = result;

            _instanceManager.Own.ParkManager.UpdateParkState(_mainParkState);
            AdvanceSimulationListeners(_mainParkState);

            // Employee results come only when the request sent networks, so shorter refreshes skip
            // the absence work.
            if (result.EmployeeNetwork != null)
            {
                ExecuteAbsenceEmployeeWork(result.EmployeeNetwork, result.absent_minutes);
            }
        }

        private void onError(WebError error)
        {

        }

        /// <summary>
        /// Each added entity may bring several listener modules, and every one of them is
        /// registered.
        /// </summary>
        private void OnEntityAdded(EntitiesAddedMessage message)
        {
            foreach(var entity in message.Entities)
            {
                foreach(var module in entity.GetModules<ISimulationListener>())
                {
                    RegisterSimulationListener(module);
                }
            }
        }

        private void OnEntityRemoved(EntitiesRemovedMessage message)
        {
            foreach (var entity in message.Entities)
            {
                foreach (var module in entity.GetModules<ISimulationListener>())
                {
                    DeregisterSimulationListener(module);
                }
            }
        }
        #endregion

        #region simulation stuff

        /// <summary>
        /// Iterates a snapshot, so listeners can register or deregister during the callback without
        /// breaking the loop.
        /// </summary>
        void UpdateSimulationListeners()
        {
            foreach (var item in _simulationListeners.ToList())
            {
                item.UpdateSimulation();
            }
        }

        void AdvanceSimulationListeners(ParkState state)
        {
            foreach (var item in _simulationListeners.ToList())
            {
                item.AdvanceSimulation(state);
            }
        }

        /// <summary>
        /// Replays work done during absentMinutes. For plants, each network spends its
        /// PinClicksLeft on watering. For enclosures, the pin count comes from employee quality and
        /// the absence length and is spent on alternating rounds of feeding and cleaning. The
        /// totals are added to statistics at the end.
        /// </summary>
        void ExecuteAbsenceEmployeeWork(List<EmployeeNetworkResponse> networkResponse, float absentMinutes)
        {
            int plantsWatered = 0;

            IEnumerable<PlantDataProvider> allPlants = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.PLANTS).Select(e => e.GetModule<PlantDataProvider>());

            foreach (var network in networkResponse)
            {
                if (network.Network.Count < 1)
                    continue;

                int pinsToClick = network.PinClicksLeft;
                if (pinsToClick < 1)
                    continue;

                // Marks whether any plant was watered in the last pass; a pass that waters none
                // ends the loop even if pins remain.
                int lastepoch = 1;

                // Each pass waters every eligible plant of the network at most once, and passes
                // repeat while pins remain.
                while (pinsToClick > 0 && lastepoch > 0)
                {
                    lastepoch = 0;
                    foreach (int i in network.Network)
                    {
                        if (pinsToClick < 1)
                            break;

                        var plant = allPlants.FirstOrDefault(p => p.Data.id == i);

                        if (plant == null || plant.Data.plant_id != network.PlantId || plant.Data.completion_delta_time == null)
                            continue;


                        // A plant is skipped while its next watering is still in the future, or
                        // when that time is not earlier than its completion.
                        if (plant.Data.UntilNextAcceleration > 0 ||
                            plant.Data.UntilNextAcceleration >= plant.Data.UntilCompletion)
                            continue; //no clicks

                        if (plant.Data.next_acc_delta_time == null)
                            continue; //no water plant


                        //set state
                        plant.Data.next_acc_delta_time.Add(plant.Data.water_interval * 60);

                        //Don't let it go back further than the absence
                        if (plant.Data.UntilNextAcceleration < absentMinutes * 60 * -1)
                        {
                            // Example: a 30-minute absence caps the watering timer at -1800, so a
                            // plant cannot look overdue for longer than the player was away.
                            plant.Data.next_acc_delta_time = new DeltaTime(Mathf.FloorToInt(absentMinutes * 60 * -1));
                        }

                        // Each watering moves completion earlier by water_speedup, scaled by 60 in
                        // the same way as the interval.
                        plant.Data.completion_delta_time.Substract(plant.Data.water_speedup * 60);

                        plant.Owner.GetModule<PinModule>().HidePin("water_plants");

                        plantsWatered++;
                        pinsToClick--;

                        lastepoch++;
                    }

                }
            }

            _statistics.IncrementStat("plants_watered", plantsWatered);


            // For every enclosure employee, EnclosureInstanceId must have a value here, because
            // the pin counts are summed per enclosure id.
            var enclosureEmployees = _employeeManager.GetEmployees().Where(e => e.WorkingEntityType == GameEntityTypeZoo.ENCLOSURES);
            //count pinclicks
            var countForEnclosures = new Dictionary<int, int>();

            foreach (var emp in enclosureEmployees)
            {
                // Example: 90 absent minutes at a rate of 0.5 gives 45 pins. These totals can
                // differ per enclosure when employees of both qualities work there.
                var count = Mathf.FloorToInt(absentMinutes * (emp.Template.Quality == EmployeeQuality.QUALITY_NORMAL ? Const.Get("absence_employee_pins_per_minute_normal") : Const.Get("absence_employee_pins_per_minute_premium")));

                if (countForEnclosures.ContainsKey(emp.EnclosureInstanceId.Value))
                {
                    countForEnclosures[emp.EnclosureInstanceId.Value] += count;
                }
                else
                {
                    countForEnclosures.Add(emp.EnclosureInstanceId.Value, count);
                }
            }

            var feedCount = 0;
            var careCount = 0;

            var allEnclosures = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Select(e => e.GetModule<EnclosureContainerModule>());
            foreach (var pair in countForEnclosures)
            {
                var enclosure = allEnclosures.FirstOrDefault(e => e.Owner.GetModule<EnclosureDataProvider>().Id == pair.Key);
                if (enclosure == null)
                    continue;

                var anyanimal = enclosure.GetAnyAnimal();
                if (anyanimal == null)
                    continue;

                // This gives the number of rounds needed, which is absentMinutes multiplied by
                // need_food and divided by 100, rounded down. Example: 120 minutes with need_food
                // 5 gives 6 rounds, while need values too low to reach 1 round in either case skip
                // the enclosure.
                int animalNeedFoodPerPin = Mathf.FloorToInt(absentMinutes / (100f / anyanimal.Template.need_food));
                int animalNeedCarePerPin = Mathf.FloorToInt(absentMinutes / (100f / anyanimal.Template.need_care));

                if (animalNeedFoodPerPin < 1 && animalNeedCarePerPin < 1)
                    continue;

                int remainingPins = pair.Value;
                int fedCnt = 0;
                int cleanedCnt = 0;

                bool food = true;

                var allAnimals = enclosure.GetAllAnimals();

                // Each pass of this loop is one round over all animals, and the fedCnt and
                // cleanedCnt counters count rounds, not animals.
                while (remainingPins > 0)
                {

                    // This alternates between care and feeding. The first round is care when care
                    // is still needed, and once one kind has reached its round count, only the
                    // other kind is done.
                    if (!food && fedCnt < animalNeedFoodPerPin)
                    {
                        food = true;
                    }
                    else if (food && cleanedCnt < animalNeedCarePerPin)
                    {
                        food = false;
                    }

                    // Stops once both kinds have had their rounds, even if pins are left over.
                    if (fedCnt >= animalNeedFoodPerPin &&
                        cleanedCnt >= animalNeedCarePerPin)
                        break;

                    // Every animal in the round uses one pin, so a round can end part-way when the
                    // pins run out.
                    foreach (var anim in allAnimals)
                    {
                        if (remainingPins < 1)
                            break;

                        int shouldGetLifted = 0;

                        if (food)
                        {
                            anim.Data.current_food = 100;
                            anim.Owner.GetModule<PinModule>().HidePin("feed");
                            feedCount++;
                            shouldGetLifted = Mathf.FloorToInt(anim.Template.need_food_speedup * 100);
                        }
                        else
                        {
                            anim.Data.current_care = 100;
                            anim.Owner.GetModule<PinModule>().HidePin("care");
                            careCount++;
                            shouldGetLifted = Mathf.FloorToInt(anim.Template.need_care_speedup * 100);
                        }

                        // Every feeding or cleaning raises happiness by happiness_gain times 100,
                        // up to MaxHappiness.
                        anim.Data.current_happiness = Mathf.Min(anim.Data.current_happiness + (anim.Template.happiness_gain * 100), anim.Template.MaxHappiness);

                        // For babies, the time until adulthood is cut by the need's speedup times
                        // 100, scaled by 60. The null-conditional skips babies with no adult date.
                        if (anim.IsBaby && shouldGetLifted > 0)
                        {
                            anim.Data.adult_date_delta?.Substract(shouldGetLifted * 60);
                        }

                        remainingPins--;
                    }

                    if (food)
                    {
                        fedCnt++;
                    }
                    else
                    {
                        cleanedCnt++;
                    }

                }

            }

            // Unlike plants_watered, these stats are incremented only when the count is positive.
            if (feedCount > 0)
            {
                _statistics.IncrementStat("animals_fed", feedCount);
            }

            if (careCount > 0)
            {
                _statistics.IncrementStat("animals_cleaned", careCount);
            }

        }

        #endregion
    }
}
