/*
 * Message bus message carrying an assigned employee, which is fixed at construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class WorkerAssignedMessage:MessageBase
    {
        public WorkerAssignedMessage(object sender, IEmployee employee) : base(sender)
        {
            Employee = employee;
        }

        public IEmployee Employee { get; private set; }
    }
}
