/*
 * Wraps the two calls of the employees remote service. Each public method creates a message, fills
 * it through its UpJsonCall and queues it. Results arrive later through the OnComplete events of
 * the public call fields.
 */
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeService : BaseService
	{
		public UpJsonCall<GetEmployeeDataResponse> getEmployeeData;
		public UpJsonCall<WorkerAssignedResponse> workerAssigned;


		public EmployeeService(IRemoteServices remoting) : base(remoting, "employees") {
			getEmployeeData = new UpJsonCall<GetEmployeeDataResponse>(this, "getEmployeeData");
			workerAssigned = new UpJsonCall<WorkerAssignedResponse>(this, "workerAssigned");
		}

		public void GetEmployees()
		{
			WebMessage message = RemoteServices.CreateMessage();
			getEmployeeData.PrepareMessage(message);
			RemoteServices.QueueMessage(getEmployeeData, message);
		}

		/// <summary>
		/// Unassigning sends a null gameObjectId together with the type string of
		/// WorkingPlaceType.NONE.
		/// </summary>
		public void WorkerAssigned(int employeeId, int? gameObjectId, WorkingPlaceType location){
			WebMessage message = RemoteServices.CreateMessage ();
			workerAssigned.PrepareMessage (message, employeeId, gameObjectId, location.TypeString);
			RemoteServices.QueueMessage (workerAssigned, message);
		}
	}
}
