/*
 * Bus message carrying the new maximum number of employee slots. EmployeeWindow rebuilds its list
 * when it receives one.
 */
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
	public class EmployeeSpaceChangedMessage : MessageBase {
	    public EmployeeSpaceChangedMessage(object sender, int space) : base(sender) {
	        this.CurrentMaxSpace = space;
	    }

	    public int CurrentMaxSpace { get; private set; }
	}
}
