/*
 * Keeps the player's employees and employee templates, turns them into worker entities in the park
 * and syncs assignments with the employees backend. Data comes from the cached start data at
 * initialization and later from getEmployeeData responses. Entities are created only after the
 * first ParkMessage marks the park ready, and each simulation update retries for employees still
 * without one. Assigning or unassigning updates the entity locally and queues a workerAssigned
 * call; its response refreshes the employee, production slots and entity and is rebroadcast as
 * WorkerAssignedMessage. The class also builds two backend notifications, parses employee card
 * info and supplies counting tasks for the hiring statistics.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeManager : InitializableService, IEmployeeManager, ITaskHandler, ISimulationListener
    {
		public const int NOTIFICATION_BE_EMPLOYEE_EXPIRED = 210;
		public const int NOTIFICATION_BE_ABSENT_INFO = 270;

		private List<VOEmployeeTemplate> _baseEmployees;
		private EmployeeService _service;
		private WorkerFactory _workerFactory;
		private readonly IInstanceManager _instanceManager;
		/// <summary>
		/// False until the first ParkMessage arrives; EnsureEntity does nothing while it is false.
		/// </summary>
		private bool _parkReady;
		private IBackendNotificationManager _notifications;
		private ICardManager _cards;
		private EmployeePaymentService _paymentService;
		private IPaymentManager _payment;

		/// <summary>
		/// Replaced as a whole on every getEmployeeData result; entity and assignment links are
		/// carried over by id.
		/// </summary>
		private List<VOEmployee> _employees;
		private IProductionManager _productionManager;
		private int _maxSpace;
		
		private Dictionary<string, ITaskStat> _taskStats;
		private IStatistics _statistics;
		/// <summary>
		/// Cached by GetEmployeeBuilding once an administration building has been found.
		/// </summary>
		private BuildingDataProvider _employeeBuilding;
		private Galsania.Quatatia.Modules.StartData.StartDataManager _startDataManager;

		public EmployeeManager(IMessageBus messageBus
				, EmployeeService employeeService
				, WorkerFactory workerFactory
				, IInstanceManager instanceManager
				, ICardManager cards
				, IBackendNotificationManager notifications
				, EmployeePaymentService paymentService
				, IPaymentManager payment
				, IProductionManager productionManager
				, IStatistics statistics
				, Galsania.Quatatia.Modules.StartData.StartDataManager startDataManager) : base(messageBus)
		{
            _startDataManager = startDataManager;
            _service = employeeService;
            _workerFactory = workerFactory;
            _instanceManager = instanceManager;
            _paymentService = paymentService;
			_payment = payment;
			_productionManager = productionManager;
			_statistics = statistics;
			// Subscribed in the constructor and not added to the cleanup subscriptions, unlike the
			// purchase subscription in InitializeSelf.
			_bus.Subscribe<ParkMessage> (OnParkMessage);
			_notifications = notifications;
			_cards = cards;
            // Must run before any CreateTask call, because CreateTask indexes _taskStats directly.
            InitTaskStats();

            // Returns parsed EmployeeCardInfo for employee cards only; every other card type
            // yields null.
            cards.RegisterCardInfoHandler(
                (JToken data, ICard card) =>
                {
						if (card.type == CardType.Employee)
						{
							EmployeeCardInfo info = EmployeeCardInfo.FromJToken(data);
							return info;
						}
						return null;
				});

            // Expired-employee notification. It reads the template, the working place and an
            // optional gender from the parameters, then offers to rebuy the same employee there or
            // to open the employee window.
            _notifications.AddNotificationHandler (NOTIFICATION_BE_EMPLOYEE_EXPIRED, (notification) => {
				int templateId = notification.Params.Value<int> ("template_id");
				// The string parameter is converted by an explicit cast to WorkingPlaceType, so
				// the value relies on that type's conversion operator.
				var location = (WorkingPlaceType)notification.Params.Value<string> ("location");
				int? locationId = notification.Params.Value<int? > ("location_id");
				EmployeeGender? gender = null;
				// When no gender parameter is present, gender stays null and the renewal request
				// is built with null.
				if (notification.Params ["gender"] != null) {
                    gender = EnumConverter<EmployeeGender>.Convert(notification.Params.Value<string> ("gender"), true);
				}
				IEmployeeTemplate template = GetTemplate (templateId);
				NotificationConfig config = new NotificationConfig(
					typeof(Notifications.Scripts.StandardBackendNotification),
					new NotificationButton[] {
						new NotificationButton(Loca.Get("alert_button_renew_employee"), (not) => {
							// Renewing rebuys the same template at the same location through the
							// payment manager; a successful purchase comes back as a
							// PaymentSuccessMessage handled by OnEmployeeBought.
							var request = new BuyEmployeeRequest(template, _paymentService, location, locationId, gender);
							_payment.ExecuteRequest(request);
						}),
						new NotificationButton(Loca.Get("alert_button_goto_employees"), (not) => {
							_bus.Publish<Navigate>(new Navigate(this, typeof(Scripts.EmployeeWindow), NavigateAction.Show, WindowMode.FullyModal));
						})
					},
					new BackendNotificationData
					{
						Content = Loca.Get("notification_employee_expired_text", new string[] { "employee", Loca.Get("employee_" + (int)template.Quality + "_genetiv") }),
						Title = Loca.Get("notification_employee_expired_title"),
						Icon = template.Quality == EmployeeQuality.QUALITY_NORMAL ? "apprentice" : "journeyman",
						Id = notification.Id
					}
				);

				return config;
			});

			// Absence summary notification. It shows the worker XP and clicked-pin counts from the
			// parameters, turned into strings as placeholder values, with a single OK button.
			_notifications.AddNotificationHandler (NOTIFICATION_BE_ABSENT_INFO, (notification) => {
				int xpAmount = notification.Params.Value<int> ("worker_xp");
				int pinAmount = notification.Params.Value<int> ("pins_clicked");

				NotificationConfig config = new NotificationConfig(
					typeof(Notifications.Scripts.StandardBackendNotification),
					new NotificationButton[] {
						new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")
					},
					new BackendNotificationData
					{
						Content = Loca.Get("notification_absent_info_text", new string[] {"jobs", pinAmount + "", "xp", xpAmount + ""}),
						Title = Loca.Get ("notification_absent_info_title"),
						Icon = "apprentice",
						Id = notification.Id
					}
				);

				return config;
			});
		}

		#region IEmployeeManager
        public int MaxSpace
        {
            get { return _maxSpace; }
        }
        #endregion

        public override int PriorityNum {
			get { return 0; }
		}

		/// <summary>
		/// The order matters here. Service callbacks are hooked first, and only then is the cached
		/// start data fed through getEmployees_OnComplete, which is the step that flags this
		/// service as initialized.
		/// </summary>
		protected override void InitializeSelf() {
			ServiceLocator.Instance.GetService<ParkSimulator>().RegisterSimulationListener(this);

			_service.getEmployeeData.OnComplete += getEmployees_OnComplete;
			_service.workerAssigned.OnComplete += workerAssigned_OnComplete;

			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyEmployeeResponse>>(OnEmployeeBought));
			_bus.Publish(new RegisterTaskHandlerMessage(this));

			getEmployees_OnComplete(_startDataManager.CachedResponse.Employees_getEmployeeData);
		}

		private void OnGotoEmployeesSelected(INotification notification) {

			_bus.Publish<Navigate>(new Navigate(this, typeof(Scripts.EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
		}

		/// <summary>
		/// The ParkMessage subscription made in the constructor is not removed here.
		/// </summary>
		protected override void DeInitializeSelf() {
			_service.getEmployeeData.OnComplete -= getEmployees_OnComplete;
			_service.workerAssigned.OnComplete -= workerAssigned_OnComplete;
            ServiceLocator.Instance.GetService<ParkSimulator>().DeregisterSimulationListener(this);

        }

		/// <summary>
		/// Only the first ParkMessage has an effect: it sets _parkReady and creates entities for
		/// every known employee. Later messages return early.
		/// </summary>
		private void OnParkMessage (ParkMessage message) {
			if (_parkReady) {
				return;
			}
			_parkReady = true;
			foreach (VOEmployee employee in _employees) {
				EnsureEntity(employee);
			}

		}

		/// <summary>
		/// Linear search by id; returns null when no employee matches.
		/// </summary>
		public VOEmployee GetEmployee(int id)
		{
			return _employees.Find((employee) => 
				{
					return employee.Id == id;
				}
			);
		}

		public IEnumerable<IEmployee> GetEmployees()
		{
			return _employees.Cast<IEmployee>();
		}

		public IEnumerable<IEmployeeTemplate> GetTemplates()
		{
			return _baseEmployees.Cast<IEmployeeTemplate>();
		}

		private IEmployeeTemplate GetTemplate(int id)
		{
			return _baseEmployees.FirstOrDefault ((e) => {
				return e.Id == id;
			});
		}

		/// <summary>
		/// The local entity is reassigned immediately, without waiting for the server response; an
		/// employee without an entity is only reported to the server.
		/// </summary>
		public void AssignEmployee(IEmployee employee, WorkingPlaceAssignmentModule assignment) {
			AssignEmployee(employee, assignment.WorkingPlaceType, assignment.WorkingPlaceId);
			if (employee.Entity != null) {
				employee.Entity.Assign(assignment);
			}
		}

		private void AssignEmployee(IEmployee employee, WorkingPlaceType location, int locationId) {
			_service.WorkerAssigned(employee.Id, locationId, location);
		}

		/// <summary>
		/// With an entity, the employee is unassigned and moved to moveToCell, or to a random cell
		/// of the Paths group when moveToCell is null. Without an entity, the assignment is
		/// deregistered directly on the data, so employee.Assignment must be set in that case.
		/// Either way the server is told the employee has no working place, using a null id and
		/// WorkingPlaceType.NONE.
		/// </summary>
		public void UnassignEmployee(IEmployee employee, Cell moveToCell = null) {
			((VOEmployee)employee).BuildingInstanceId = -1;
			if (employee.Entity != null) {
				employee.Entity.Unassign();
                employee.Entity.Owner.Spatial.MoveTo(moveToCell != null ? moveToCell : _instanceManager.Own.PathNetwork.GetRandomCell(Paths.PathNetwork.PathGroups.Paths)); 

			} else {
				employee.Assignment.DeregisterEmployee(employee);
                employee.Assignment = null;
			}
			_service.WorkerAssigned(employee.Id, null, WorkingPlaceType.NONE);
		}

		/// <summary>
		/// Swaps in the new templates and employees and links each employee to its template by
		/// BaseEmployeeId. Entity and Assignment are copied from the previous employee with the
		/// same id. For example, if employee 7 already had a worker entity, the new VOEmployee 7
		/// reuses it, and EnsureEntity then skips it.
		/// </summary>
		private void getEmployees_OnComplete(GetEmployeeDataResponse result) {
			List<VOEmployee> previous = _employees;
			_baseEmployees = result.Templates;
			_employees = result.Employees;
			_employees.ForEach ((e) => {
				e.Template = GetTemplate(e.BaseEmployeeId);
				VOEmployee old = previous != null ? previous.Find((p) => p.Id == e.Id) : null;
				if (old != null) {
					e.Entity = old.Entity;
					e.Assignment = old.Assignment;
				}
			});

			_maxSpace = result.Space;

			// Only the first result marks the service initialized; later results just refresh the
			// data.
			if (!IsInitialized) {
				IsInitializedSelf = true;
			}
		}

		/// <summary>
		/// Failed responses are ignored. On success the employee is updated from the returned JSON,
		/// each production slot list is pushed when present, and a new or non-working employee is
		/// given an entity.
		/// </summary>
		private void workerAssigned_OnComplete(WorkerAssignedResponse response) {
			if (response.Success) {
				VOEmployee employee = UpdateEmployeeByData (response.Employee);
				if (response.ProductionSlots != null) {
					_productionManager.UpdateProductionSlots(response.ProductionSlots);
				}
				if (response.BuffedProductionSlots != null) {
					_productionManager.UpdateProductionSlots(response.BuffedProductionSlots);
				}
				// IsNew is cleared before EnsureEntity is called, because EnsureEntity skips new
				// employees. This is where a freshly bought, directly assigned employee first gets
				// its entity.
				if (employee.IsNew || !employee.IsWorking) {
					employee.IsNew = false;
					EnsureEntity(employee);
				}
				_bus.Publish (new WorkerAssignedMessage (this, employee));
			}
		}

		/// <summary>
		/// A bought employee with a location is flagged IsNew and assigned on the server, so its
		/// entity waits for the workerAssigned response. An employee bought without a location gets
		/// its entity at once. LocationId must have a value whenever Location is not NONE.
		/// </summary>
		private void OnEmployeeBought(PaymentSuccessMessage<BuyEmployeeResponse> msg)
		{
			_employees.Add(msg.Response.BoughtEmployee);
			var request = msg.Response.Request as BuyEmployeeRequest;
			if (request.Location != WorkingPlaceType.NONE) {
				msg.Response.BoughtEmployee.IsNew = true;
				AssignEmployee(msg.Response.BoughtEmployee, request.Location, request.LocationId.Value);
			} else {
				EnsureEntity(msg.Response.BoughtEmployee);
			}
		}

		/// <summary>
		/// Overwrites the matching employee in place with PopulateObject. An unknown id yields a
		/// new VOEmployee that is only returned to the caller.
		/// </summary>
		private VOEmployee UpdateEmployeeByData(JToken jToken) {
			VOEmployee employee = GetEmployee(jToken.Value<int>("id"));
			if (employee == null) {
				employee = new VOEmployee();
			}
			RemoteServices.Converter.PopulateObject(employee, jToken.ToString(), true);
			return employee;
		}

		/// <summary>
		/// Creates a worker entity for an employee when the park is ready, the employee has no
		/// entity and is not flagged new. Nothing happens while the own path network has no cell in
		/// the Paths group. An employee working in a building gets no entity, only a resolved
		/// Assignment; any other employee gets a gender-specific worker entity placed on a random
		/// path cell.
		/// </summary>
		private GameEntity EnsureEntity(VOEmployee employee) {
			if (_parkReady && employee != null) {
				if (employee.Entity == null && !employee.IsNew) {
					if (_instanceManager.Own.PathNetwork.GetRandomCell(Paths.PathNetwork.PathGroups.Paths) == null)
					{
						Logger.Log("No path network", LogLevel.Info);
						return null;
					}
					bool employeeInBuilding = false;
					EmployeeDataProvider dataProvider = null;
					GameEntity gameEntity = null;
					if (employee.IsWorking && employee.WorkingEntityType == GameEntityTypeZoo.BUILDINGS) {
						employeeInBuilding = true;
					}

					if (!employeeInBuilding) {
						Logger.Log("Add employee entity", LogLevel.Info);
						string gameObjectId = GetGameObjectId(employee.Gender);
						gameEntity = _workerFactory.CreateEntity(gameObjectId, _instanceManager.Own.PathNetwork, employee);
						// The entity is added to the current instance, while the path network used
						// for it comes from the own instance.
						_instanceManager.Current.EntityManager.AddEntity(gameEntity);
						_workerFactory.MoveCharacterToRandomPathCell(gameEntity, Paths.PathNetwork.PathGroups.Paths);

						dataProvider = gameEntity.GetModule<EmployeeDataProvider>();
						employee.Entity = dataProvider;
					}

					// The working place is found by matching ParkObjectDataProvider.Id against
					// WorkingPlaceId among entities of WorkingEntityType. The first match wins,
					// and no match leaves the employee unassigned.
					if (employee.IsWorking && employee.Assignment == null) {
						var entities = _instanceManager.Own.EntityManager.GetEntitiesOfType(employee.WorkingEntityType);
						foreach(var e in entities) {
							var prov = e.GetModule<ParkObjectDataProvider>();
							if (prov.Id == employee.WorkingPlaceId) {
								var assignment = e.GetModule<WorkingPlaceAssignmentModule>();
								if (employeeInBuilding) {
									employee.Assignment = assignment;
								} else {
									dataProvider.SetStartAssignment(assignment);
								}
								break;
							}
						}
					}
					// This is null for an employee placed in a building, because no entity was
					// created.
					return gameEntity;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches only while nothing is cached. If no ADMINISTRATION building exists yet, null is
		/// returned and the search repeats on the next call.
		/// </summary>
		public BuildingDataProvider GetEmployeeBuilding()
		{
			if (_employeeBuilding == null)
			{
				var entities = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).Where((each) =>
				{
					return each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.ADMINISTRATION;
				});

				GameEntity firstEntity = entities.FirstOrDefault();
				if (firstEntity != null)
				{
					_employeeBuilding = firstEntity.GetModule<BuildingDataProvider>();
				}
			}
			return _employeeBuilding;
		}

		/// <summary>
		/// Adds the given amount to the current space and broadcasts the new total.
		/// </summary>
		public void AddSpace(int space)
		{
			_maxSpace += space;
            _bus.Publish(new EmployeeSpaceChangedMessage(this, _maxSpace));
		}

		/// <summary>
		/// The enum's default value maps to the male worker prefab id; every other value maps to
		/// the female one.
		/// </summary>
		private string GetGameObjectId(EmployeeGender gender) {
			if (gender == default(EmployeeGender)) {
				return "worker_male";
			}
			return "worker_female";
		}

		#region ISimulationListener
		public void AdvanceSimulation(ParkState state) {
        }

        /// <summary>
        /// Runs EnsureEntity for every employee on each update, so an employee skipped earlier, for
        /// example because there was no path cell, gets an entity once the conditions allow it.
        /// </summary>
        public void UpdateSimulation()
        {
            foreach (VOEmployee e in _employees)
            {
                EnsureEntity(e);
            }
        }
        #endregion

        #region ITaskHandler
        /// <summary>
        /// "hired" sums both hiring statistics and triggers on a change to either one. Any other
        /// task type found in _taskStats uses its single statistic, and unknown types return null.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
		{
			ITask task = null;

			if (taskType.Equals("hired"))
			{
				task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, new[] { _taskStats["hiredapprentice"].StatField, _taskStats["hiredexpert"].StatField }));
				task.AddTrigger(new StatisticChangedTrigger(_bus, _taskStats["hiredapprentice"].StatField));
				task.AddTrigger(new StatisticChangedTrigger(_bus, _taskStats["hiredexpert"].StatField));
			}
			else if (_taskStats.ContainsKey(taskType))
			{
				ITaskStat stat = _taskStats[taskType];
				task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, stat.StatField));
				task.AddTrigger(new StatisticChangedTrigger(_bus, stat.StatField));
			}

			return task;
		}

		public ITaskAction CreateTaskAction(string taskType, string[] param)
		{
			ITaskAction action = null;

			return action;
		}

		/// <summary>
		/// Only "hired" tasks get an icon here; other tasks keep whatever provider they already
		/// have.
		/// </summary>
		public void CreateImageProvider(ITask iTask, string taskType, string[] param)
		{
			if (taskType.Equals("hired")) {
				iTask.IconProvider = new TaskIconImageProvider("icon_administration");
			}
		}
		#endregion

		/// <summary>
		/// Keys are the TaskType strings "hiredapprentice" and "hiredexpert", which CreateTask
		/// looks up.
		/// </summary>
		private void InitTaskStats()
		{
			_taskStats = new ITaskStat[]
			{
                new TaskStat("hiredapprentice", "employees_apprentice_hired"),
                new TaskStat("hiredexpert", "employees_expert_hired")
			}.ToDictionary(each => each.TaskType);
		}
	}

}
