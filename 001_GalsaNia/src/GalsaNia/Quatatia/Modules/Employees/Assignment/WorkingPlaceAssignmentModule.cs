/*
 * Lets a working place act as an employee assignment target on its entity. Type, id, preview cell
 * and acceptance rules come from the wrapped IWorkingPlace, while assigning and unassigning go
 * through the employee manager. AssignedEmployees changes only through RegisterEmployee and
 * DeregisterEmployee. CouldAccept compares its count with the place's MaxWorkers.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Paths;

namespace GalsaNia.Quatatia.Modules.Employees.Assignment
{
    public class WorkingPlaceAssignmentModule : IGameEntityModule, IWorkerAssignmentModule
    {
        private IWorkingPlace _workingPlace;
        private PathNetwork _pathNetwork;
        private IMessageBus _messageBus;
        private IEmployeeManager _employeeManager;

        public WorkingPlaceAssignmentModule(IWorkingPlace workingPlace, PathNetwork pathNetwork, IMessageBus messageBus, IEmployeeManager employeeManager)
        {
            _workingPlace = workingPlace;
            AssignedEmployees = new List<IEmployee>();
            _pathNetwork = pathNetwork;
            _messageBus = messageBus;
            _employeeManager = employeeManager;
        }

        //interface IGameEntityModule
        public GameEntity Owner { get; set;}

        //interface IWorkerAssignmentModule
        public WorkingPlaceType WorkingPlaceType
        {
            get{return _workingPlace.WorkingPlaceType;}
        }

        public int WorkingPlaceId
        {
            get{return _workingPlace.WorkingPlaceId;}
        }

        public IWorkingPlace WorkingPlace {
            get {
                return _workingPlace;
            }
        }

        public Cell GetPreviewCell()
        {
            return _workingPlace.GetPreviewCell();
        }

        public List<IEmployee> AssignedEmployees { get; private set;}
        public string WorkerActivity { get; private set; }

        /// <summary>
        /// The list accepts the same employee twice. Remove in DeregisterEmployee drops one entry
        /// and ignores employees that are absent.
        /// </summary>
        public void RegisterEmployee(IEmployee employee)
        {
            AssignedEmployees.Add(employee);
        }

        public void DeregisterEmployee(IEmployee employee)
        {
            AssignedEmployees.Remove(employee);
        }

        public void PlayWorkingEffect()
        {
        }

        public HasJobResultType CouldAccept(EmployeeDataProvider employee)
        {
            // Capacity is checked before the place's own rules. With MaxWorkers 2 and two
            // registered, TooManyWorkers is returned without calling MayAssign.
            if(AssignedEmployees.Count >= _workingPlace.MaxWorkers)
            {
                return HasJobResultType.TooManyWorkers;
            }

            return _workingPlace.MayAssign(employee);
        }

        public void VisualiseCause(HasJobResultType cause, EmployeeDataProvider employee)
        {
            if(_workingPlace.VisualizeCause(cause, employee.Owner, _messageBus))
                return;
        }

        /// <summary>
        /// Does not change AssignedEmployees itself. The manager receives this module as the
        /// target.
        /// </summary>
        public void Assign(IEmployee employee)
        {
            _employeeManager.AssignEmployee(employee, this);
        }

        public void Unassign(IEmployee employee, Cell moveTo = null)
        {
            // moveTo, null by default, is passed to the manager unchanged.
            _employeeManager.UnassignEmployee(employee, moveTo);
        }

        public void UnassignAll()
        {
            // Iterates a copy, so the loop stays valid if unassigning removes entries from
            // AssignedEmployees.
            foreach(var employee in AssignedEmployees.ToList())
            {
                Unassign(employee);
            }
        }
    }
}
