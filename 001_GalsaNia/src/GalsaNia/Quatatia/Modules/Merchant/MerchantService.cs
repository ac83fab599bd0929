/*
 * Sends the merchant task requests to the remote "MerchantTasks" service. Each public method gets
 * a new message from RemoteServices, has the matching UpJsonCall field fill it in, and then queues
 * the message with that same call object. The generic argument of each call gives the type its
 * response is read as. None of the methods returns a result.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Galsania.Quatatia.Modules.Merchant.DataTransfer;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;

namespace Galsania.Quatatia.Modules.Merchant
{
	public class MerchantService : BaseService
	{
		public UpJsonCall<List<VOMerchantTaskSlot>> getMerchantTaskSlots;
		public UpJsonCall<GenerateMerchantTaskResponse> generateMerchantTask;
		public UpJsonCall<AcceptMerchantTaskResponse> acceptMerchantTask;
		public UpJsonCall<DeclineMerchantTaskResponse> declineMerchantTask;

		/// <summary>
		/// The C# names do not always match the remote method names: acceptMerchantTask calls
		/// "fulfillMerchantTask" and declineMerchantTask calls "declineTaskInSlot".
		/// </summary>
		public MerchantService(IRemoteServices remoting) : base(remoting, "MerchantTasks")
		{
			getMerchantTaskSlots = new UpJsonCall<List<VOMerchantTaskSlot>>(this, "getMerchantTaskSlots");
			generateMerchantTask = new UpJsonCall<GenerateMerchantTaskResponse>(this, "generateMerchantTask");
			acceptMerchantTask = new UpJsonCall<AcceptMerchantTaskResponse>(this, "fulfillMerchantTask");
			declineMerchantTask = new UpJsonCall<DeclineMerchantTaskResponse>(this, "declineTaskInSlot");

		}

		/// <summary>
		/// This is the only request that takes no slot id. The other three pass the caller's slotId
		/// as their one argument.
		/// </summary>
		public void GetMerchantTaskSlots()
		{
			var message = RemoteServices.CreateMessage();
			getMerchantTaskSlots.PrepareMessage(message);

			RemoteServices.QueueMessage(getMerchantTaskSlots, message);
		}

		public void GenerateMerchantTask(int slotId)
		{
			var message = RemoteServices.CreateMessage();
			generateMerchantTask.PrepareMessage(message, slotId);

			RemoteServices.QueueMessage(generateMerchantTask, message);
		}

		public void AcceptMerchantTask(int slotId)
		{
			var message = RemoteServices.CreateMessage();
			acceptMerchantTask.PrepareMessage(message, slotId);

			RemoteServices.QueueMessage(acceptMerchantTask, message);
		}

		public void DeclineMerchantTask(int slotId)
		{
			var message = RemoteServices.CreateMessage();
			declineMerchantTask.PrepareMessage(message, slotId);

			RemoteServices.QueueMessage(declineMerchantTask, message);
		}
	}
}
