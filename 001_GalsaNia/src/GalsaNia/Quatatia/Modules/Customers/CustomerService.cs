/*
 * Wraps the server's CustomerTasks calls. Each public method builds a message, lets the matching
 * call object add its parameters, and queues it. Responses arrive on each call's OnComplete and
 * OnError events, which CustomerManager subscribes to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Customers
{
	public class CustomerService : BaseService
	{
		public UpJsonCall<System.Collections.Generic.List<VOCustomerTaskSlot>> getCustomerTaskSlots;
		public UpJsonCall<CompleteTaskInSlotResponse> completeTaskInSlot;
		public UpJsonCall<DeclineTaskInSlotResponse> declineTaskInSlot;

		public CustomerService(IRemoteServices remoting) : base(remoting, "CustomerTasks")
		{
			getCustomerTaskSlots = new UpJsonCall<System.Collections.Generic.List<VOCustomerTaskSlot>>(this, "getCustomerTaskSlots");
			// The complete call maps to the server method fulfillTaskInSlot.
			completeTaskInSlot = new UpJsonCall<CompleteTaskInSlotResponse>(this, "fulfillTaskInSlot");
			declineTaskInSlot = new UpJsonCall<DeclineTaskInSlotResponse>(this, "declineTaskInSlot");
		}

		public void GetCustomerTaskSlots()
		{
			var message = RemoteServices.CreateMessage();
			getCustomerTaskSlots.PrepareMessage(message);
			RemoteServices.QueueMessage(getCustomerTaskSlots, message);
		}

		public void CompleteTaskInSlot(int slotId)
		{
			var message = RemoteServices.CreateMessage();
			completeTaskInSlot.PrepareMessage(message, slotId);
			RemoteServices.QueueMessage(completeTaskInSlot, message);
		}

		public void DeclineTaskInSlot(int slotId)
		{
			var message = RemoteServices.CreateMessage();
			declineTaskInSlot.PrepareMessage(message, slotId);
			RemoteServices.QueueMessage(declineTaskInSlot, message);
		}
	}
}
