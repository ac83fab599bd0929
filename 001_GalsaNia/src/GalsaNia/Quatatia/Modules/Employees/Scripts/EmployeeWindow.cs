/*
 * Full-screen list of the park's employees with one row per slot, padded with empty rows up to the
 * manager's maximum. Init fills the list and subscribes to purchase, extension, slot-space and
 * assignment messages, each of which rebuilds the whole list. These subscriptions are registered
 * for cleanup. Row taps arrive from the slot view model. An empty row opens the hire popup, whose
 * buttons create BuyEmployeeRequests. An occupied row closes the window and then assigns the
 * employee to the building the window was opened for, starts a placement input mode, or jumps to
 * the employee's current workplace.
 */
using GalsaNia.Core;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeWindow : BaseWindow<EmployeeWindowAction>
    {
        public SwipeListConfig Slots;
        public ProgressBar ProgressBar;
        /// <summary>
        /// Created once in OnAwake. Its delegates push an employee, or null, into each row view
        /// model.
        /// </summary>
        private SwipeListContentProvider<EmployeeWindowSlotViewModel, IEmployee> _slotsDataProvider;

        private IEmployeeManager _employeeManager;
        private IPaymentManager _paymentManager;
        private EmployeePaymentService _paymentService;

        public UpgradeButton UpgradeButton;

        public EmployeeWindow() : base() {
        }
        
        public override void OnAwake() {
            base.OnAwake();
            // The guard keeps an existing provider, and its wiring to Slots, if OnAwake runs
            // again.
            if (_slotsDataProvider == null) {
                _slotsDataProvider = new SwipeListContentProvider<EmployeeWindowSlotViewModel, IEmployee>(Slots) {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }
        }

        protected override void registerServices() {
            base.registerServices();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _paymentService = _serviceLocator.GetService<EmployeePaymentService>();
        }

        protected override void DeInit() {
            base.DeInit();
            // Counterpart to Init, which hands the upgrade button the employee building.
            this.UpgradeButton.DeInit();
        }
        
        protected override void Init() {
            base.Init();
            RefreshEmployees();

            // All four handlers just rebuild the list, so any of these events redraws every row
            // and the progress bar.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyEmployeeResponse>>(OnEmployeeBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<ExtendEmployeeResponse>>(OnEmployeeExtended));
            AddSubscribtionForCleanup(_bus.Subscribe<EmployeeSpaceChangedMessage>(OnEmployeeSpaceChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<WorkerAssignedMessage>(OnWorkerAssignmentChanged));

            // Requires the registered IEmployeeManager to be an EmployeeManager. The as-cast gives
            // null otherwise and this call throws.
            UpgradeButton.Init((_employeeManager as EmployeeManager).GetEmployeeBuilding());
        }

        protected override void WindowActionInit() {
            base.WindowActionInit();
        }

        /// <summary>
        /// Rebuilds row data. Idle employees go to the front (in reverse of their original order)
        /// and working ones to the back, then nulls pad up to MaxSpace. Example: A working, B idle,
        /// C working with MaxSpace 5 gives B, A, C, null, null.
        /// </summary>
        private void RefreshEmployees() {
            UnityEngine.Debug.Log("RefreshEmployee");
            var employees = _employeeManager.GetEmployees().ToList();
            // Counted before padding, so the progress bar shows hired employees against the
            // maximum.
            var currentAmount = employees.Count();
            var maxAmount = _employeeManager.MaxSpace;

            LinkedList<IEmployee> sortedEmployees = new LinkedList<IEmployee>();
            foreach (var employee in employees) {
                if (employee.IsWorking) {
                    sortedEmployees.AddLast(employee);
                } else {
                    sortedEmployees.AddFirst(employee);
                }
            }

            employees = sortedEmployees.ToList();

            // With MaxSpace or more employees no empty row is added, so the hire popup cannot be
            // opened from this window.
            for (var i = employees.Count; i < maxAmount; i++) {
                employees.Add(null);
            }

            _slotsDataProvider.UpdateData(employees);
            // The provider is handed to the list again after its data changes so the list picks up
            // the new rows.
            Slots.UpdateDataProvider(_slotsDataProvider);

            if (ProgressBar != null) {
                ProgressBar.MaxAmount = maxAmount;
                ProgressBar.CurrentAmount = currentAmount;
            }
        }

        // called from the viewmodels OnClick via SendMessage
        public void EmployeeSlotSelected(EmployeeWindowSlotViewModel vm) {
            // when the view has a active swipe, it's not a tap and we don't want to do the rest of the code
            if (Slots.ContentWrapper.SwipeTriggered)
                return;

            // An empty row opens BuyEmployeeNotification. Its two buttons call
            // OnHireEmployeeNormal and OnHireEmployeeExpert, and it gets a blank data object.
            if (vm.Employee == null) {
                // empty row -> buy employee
                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(BuyEmployeeNotification), new[] {
                    new NotificationButton(Loca.Get("tt_hire_workers_hire_apprentice_btn"), OnHireEmployeeNormal),
                    new NotificationButton(Loca.Get("tt_hire_workers_hire_expert_btn"), OnHireEmployeeExpert)
                }, new BuyEmployeeNotificationData())));
            } else {
                // Every occupied-row tap closes this window first, before any follow-up navigation
                // or input mode.
                _bus.Publish(new Navigate(this, typeof(EmployeeWindow), NavigateAction.Close, WindowMode.FullyModal));
                // An employee with an entity but no assignment is treated as idle. If it has
                // neither an entity nor an assignment, only the close happens.
                if (vm.Employee.Entity != null && vm.Employee.Assignment == null) {
                    if (_windowAction != null) {
                        // window opened with a building.
                        var modules = _windowAction.Entity.GetModules<IWorkerAssignmentModule>();
                        foreach (var module in modules) {
                            var result = module.CouldAccept(vm.Employee.Entity);
                            if (result == HasJobResultType.Accept) {
                                module.Assign(vm.Employee);

                                // After assigning, reopens the building's production window on its
                                // overview and focuses the building's cell.
                                _bus.Publish(new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(_windowAction.BuildingDataProvider, BaseWindow.WindowState.Overview)));
                                _bus.Publish(new FocusMessage(_windowAction.Entity.Spatial.Cell, this));
                                break;
                            }
                        }
                    } else {
                        // Opened without a building: focuses the cell of the employee entity's
                        // owner and lets the player pick a workplace through the input mode.
                        _bus.Publish(new FocusMessage(vm.Employee.Entity.Owner.Spatial.Cell, this));
                        ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(
                            new EmployeeAssignmentInputMode(
                                vm.Employee.Entity,
                                true,
                                ServiceLocator.Instance.GetService<IInstanceManager>()
                            )
                        );
                    }
                } else if (vm.Employee.Assignment != null) {
                    _bus.Publish(new FocusMessage(vm.Employee.Assignment.Owner.Spatial.Cell, this));
                    // Only owners carrying BuildingDataProvider get a production window. Any other
                    // owner leads into the placement input mode.
                    if (vm.Employee.Assignment.Owner.HasModule<BuildingDataProvider>()) {
                        // employee assigned to a building or plant
                        _bus.Publish(new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(vm.Employee.Assignment.Owner.GetModule<BuildingDataProvider>(), BaseWindow.WindowState.Overview)));
                    } else {
                        // employee removed/expire -> select new building/plant
                        ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(
                            new EmployeeAssignmentInputMode(
                                vm.Employee.Entity,
                                true,
                                ServiceLocator.Instance.GetService<IInstanceManager>()
                            )
                        );
                    }
                }
            }
        }

        public void Upgrade() {
        }

        #region intern

        private void OnWorkerAssignmentChanged(WorkerAssignedMessage msg) {
            this.RefreshEmployees();
        }

        private void OnHireEmployeeNormal(INotification not) {
            // Uses the first normal-quality template. First throws if the manager has none.
            BuyEmployeeRequest request = new BuyEmployeeRequest(_employeeManager.GetTemplates().First(t => t.Quality == EmployeeQuality.QUALITY_NORMAL), _paymentService);
            _paymentManager.ExecuteRequest(request);
        }

        private void OnHireEmployeeExpert(INotification not) {
            // Uses the first expert-quality template. First throws if the manager has none.
            BuyEmployeeRequest request = new BuyEmployeeRequest(_employeeManager.GetTemplates().First(t => t.Quality == EmployeeQuality.QUALITY_EXPERT), _paymentService);
            _paymentManager.ExecuteRequest(request);
        }

        private void OnEmployeeBought(PaymentSuccessMessage<BuyEmployeeResponse> msg) {
            RefreshEmployees();
        }

        private void OnEmployeeExtended(PaymentSuccessMessage<ExtendEmployeeResponse> msg) {
            RefreshEmployees();
        }

        private void OnEmployeeSpaceChanged(EmployeeSpaceChangedMessage msg) {
            RefreshEmployees();
        }

        /// <summary>
        /// Called by the slot provider for each row with its employee or padding null. ResetSlot
        /// clears a row to the empty state the same way.
        /// </summary>
        private void UpdateSlot(EmployeeWindowSlotViewModel vm, IEmployee data, int index) {
            vm.SetData(data);
        }

        private void ResetSlot(EmployeeWindowSlotViewModel vm, int index) {
            vm.SetData(null);
        }
        #endregion
    }
}
