/*
 * Tracks how many employees currently have an assignment. Progress is set to the current count,
 * not incremented. This happens at activation and after each worker-assigned message, so employees
 * assigned before activation count too.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class EmployeeAssignedCondition : TutorialCondition
    {
        private IEmployeeManager _employeeManager;
        
        public EmployeeAssignedCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "amount")
                _target = int.Parse(param.GetAttribute("value", string.Empty));
        }

        protected override void Init()
        {
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            Subscribed(_bus.Subscribe<WorkerAssignedMessage>(OnWorkersAssigned));
            // The manager is fetched first because the count reads it. With 5 employees of which 2
            // have an Assignment, Progress becomes 2.
            Progress = CheckAssignedEmployeesAmount();
        }

        protected override void Deinit()
        {
        }
        
        private int CheckAssignedEmployeesAmount()
        {
            // The count is recomputed from the manager each time, so it falls again if assignments
            // were cleared before the next message.
            return _employeeManager.GetEmployees().Count(each => each.Assignment != null);
        }

        private void OnWorkersAssigned(WorkerAssignedMessage msg)
        {
            Progress = CheckAssignedEmployeesAmount();
        }
    }
}
