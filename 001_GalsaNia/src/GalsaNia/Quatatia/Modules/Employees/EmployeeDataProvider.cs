/*
 * Attaches an employee's data to its game entity and drives that entity's worker behaviour.
 * Clicking the employee in one's own park, or committing its pin, opens
 * EmployeeAssignmentInputMode for it. The assignment methods then register the employee with a
 * WorkingPlaceAssignmentModule, mirror it into IEmployee.Assignment and rebuild the AgentModule
 * behaviours through UpdateJobType. Each simulation update shows an idle pin while no assignment
 * is held and the assignment input mode is not active, and hides it otherwise. Dispose removes the
 * link from the data back to this provider.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeDataProvider : IDisposable, IGameEntityModule, IEntityClickedModule, ISimulationListener, IPinActionHandler
    {
        #region Fields
        private IEmployee _data;
        private IInputManager _input;
        /// <summary>
        /// The assignment this provider has registered the employee with; it is null while the
        /// employee is idle, which drives both the idle pin and the gardening fallback in
        /// UpdateJobType.
        /// </summary>
        private WorkingPlaceAssignmentModule _currentAssignment;
        private IJobProviderRegistry _jobProviderRegistry;
        private PathNetwork _pathNetwork;
        private IInstanceManager _instanceManager;
        private PinModule _pinModule;
        #endregion

        public EmployeeDataProvider(IEmployee data, IJobProviderRegistry jobProviderRegistry, PathNetwork pathNetwork, IInstanceManager instanceManager, PinModule pinModule)
        {
            _data = data;
            _jobProviderRegistry = jobProviderRegistry;
            _pathNetwork = pathNetwork;
            _instanceManager = instanceManager;
            _pinModule = pinModule;
            // Resolved from the global service locator at construction, so the input manager
            // service must already be registered when the entity is built.
            _input = ServiceLocator.Instance.GetService<IInputManager>();
        }

        /// <summary>
        /// Must be set before SetStartAssignment, Assign or Unassign run, because UpdateJobType and
        /// SetStartAssignment dereference it.
        /// </summary>
        public GameEntity Owner { get; set; }
        public IEmployee Data { get { return _data; } }

        #region Event Handler
        /// <summary>
        /// Returns true only when the click was handled, which happens only in the player's own
        /// park; clicks in another park return false.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (ownPark)
            {
                Logger.Log("Employee clicked", LogLevel.Info);
                _input.StartInputMode(new EmployeeAssignmentInputMode(this, true, _instanceManager));
                return true;
            }
            return false;
        }
        #endregion

        #region ISimulationListener
        public void UpdateSimulation()
        {
            if (_currentAssignment == null && !(_input.GetCurrentInputMode() is EmployeeAssignmentInputMode))
            {
                var config = new PinConfig("idle", null, float.PositiveInfinity) { Depth = 1, IconPath = "Pins/pin_icon_moon" };
                config.PrefabId = "Idle";
                _pinModule.ShowPin(config, 1);
            }
            else
            {
                _pinModule.HidePin("idle");
            }
        }
        #endregion

        /// <summary>
        /// Used when an entity is first created for an employee who already has a working place:
        /// besides registering, it puts the entity on the working place's preview cell. A call
        /// while already assigned logs a warning and still replaces _currentAssignment.
        /// </summary>
        public void SetStartAssignment(WorkingPlaceAssignmentModule assignment)
        {
            if(_currentAssignment != null)
            {
                Logger.Log("[EmployeeDataProvider] SetStartAssignment was called, but employee is already assigned!", LogLevel.Warn);
            }
            _currentAssignment = assignment;
            _currentAssignment.RegisterEmployee(_data);

            _data.Assignment = assignment;
            Owner.Spatial.MoveTo(_currentAssignment.WorkingPlace.GetPreviewCell());

            UpdateJobType();
        }

        /// <summary>
        /// Unlike SetStartAssignment this leaves the entity where it is, and it hides the idle pin
        /// at once instead of waiting for the next simulation update.
        /// </summary>
        public void Assign(WorkingPlaceAssignmentModule assignment)
        {
            _currentAssignment = assignment;
            _currentAssignment.RegisterEmployee(_data);
            _data.Assignment = assignment;
            UpdateJobType();

            _pinModule.HidePin("idle");
        }

        /// <summary>
        /// Rebuilds the agent from scratch. Every behaviour is removed, then a ParkWorkerBehaviour,
        /// a MoveToJobBehaviour and a StrollBehaviour are added in that order. Without an
        /// assignment the job type is Gardening and the path group is -100; with an assignment,
        /// both come from the working place.
        /// </summary>
        private void UpdateJobType()
        {
            var agentModule = Owner.GetModule<AgentModule>();
            agentModule.RemoveBehaviours();
            int gardenGroup = -100;
            JobType jobType = JobType.Gardening;

            if (_currentAssignment == null)
            {
                agentModule.AddBehaviour(new ParkWorkerBehaviour(_jobProviderRegistry, jobType, JobType.GetAnimation(jobType), Data.Template.Power));
            }
            else
            {
                // Necessary to remove the employee from scene, when the last park object gets removed
                // Also no job when there's no usable space in the workingplace
                gardenGroup = _currentAssignment.WorkingPlace.UsablePathGroups;

                // The early return leaves the agent with no behaviours at all, since they were all
                // removed above.
                if(gardenGroup == 0)
                {
                    _instanceManager.Own.EntityManager.RemoveEntity(Owner);
                    return;
                }
                
                jobType = _currentAssignment.WorkingPlace.JobType;

                agentModule.AddBehaviour(new ParkWorkerBehaviour(_jobProviderRegistry, jobType, JobType.GetAnimation(jobType), Data.Template.Power));
            }

            agentModule.AddBehaviour(new MoveToJobBehaviour(_jobProviderRegistry, _pathNetwork, jobType, gardenGroup));
            agentModule.AddBehaviour(new StrollBehaviour(_pathNetwork, gardenGroup, 1.3f));
        }
        /// <summary>
        /// Clears the assignment both on the data, through IEmployee.Assignment, and in this
        /// provider's own field, then falls back to the unassigned gardening behaviours.
        /// _data.Assignment must be non-null here because it is dereferenced without a check.
        /// </summary>
        public void Unassign()
        {
            _data.Assignment.DeregisterEmployee(_data);
            _data.Assignment = null;
            if (_currentAssignment != null)
            {
                _currentAssignment.DeregisterEmployee(_data);
                _currentAssignment = null;
            }

            UpdateJobType();
        }

        /// <summary>
        /// Only severs the data-to-entity link and drops the reference; the entity and any
        /// assignment are left alone. A second call does nothing because of the null check.
        /// </summary>
        public void Dispose()
        {
            if (_data != null)
            {
                _data.Entity = null;
                _data = null;
            }
        }
        
        public void AdvanceSimulation(ParkState state) {
        }

        /// <summary>
        /// Whatever pin is committed, the same assignment input mode is opened as for a click; here
        /// the instance manager is fetched from the service locator rather than taken from the
        /// field.
        /// </summary>
        public void CommitPinAction(string pinName)
        {
            _input.StartInputMode(new EmployeeAssignmentInputMode(this, true, ServiceLocator.Instance.GetService<IInstanceManager>()));
        }
    }
}
