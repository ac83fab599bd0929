/*
 * Wraps the "park" remote service. The constructor registers one typed call per server method
 * name, and each public method creates a message through RemoteServices, lets the matching call
 * fill in its arguments, then queues it. Nothing is returned; the methods only queue. getParkState
 * is bound to the server method getForeignParkStateByUserId, and rechargeLandmark keeps its reply
 * as an untyped JToken.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Assets.Quatatia.Modules.Items.Products;
using Galsania.Quatatia.Modules.Bulldozer;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.WebServices
{
	public class ParkService : BaseService
	{
		public UpJsonCall<GetCompleteParkOfUserResponse> getCompleteParkOfUser;
		public UpJsonCall<GetGamePrototypesResponse> getGamePrototypes;
		public UpJsonCall<ExecuteBatchResponse> executeBatch;
		public UpJsonCall<GetParkSimulationResponse> getParkSimulation;
		public UpJsonCall<GetForeignParkStateResponse> getParkState;

		public UpJsonCall<JToken> rechargeLandmark;

		public ParkService(IRemoteServices remoting) : base(remoting, "park")
		{
			getCompleteParkOfUser = new UpJsonCall<GetCompleteParkOfUserResponse>(this, "getCompleteParkOfUser");
			getGamePrototypes = new UpJsonCall<GetGamePrototypesResponse>(this, "getGamePrototypes");
			executeBatch = new UpJsonCall<ExecuteBatchResponse>(this, "executeBatch");
			getParkSimulation = new UpJsonCall<GetParkSimulationResponse>(this, "getParkSimulation");
			getParkState = new UpJsonCall<GetForeignParkStateResponse>(this, "getForeignParkStateByUserId");

			rechargeLandmark = new UpJsonCall<JToken>(this, "rechargeLandmark");

		}

		public void GetCompleteParkOfUser(int userId)
		{
			var message = RemoteServices.CreateMessage();
			// The user id is the only argument packed into the message.
			getCompleteParkOfUser.PrepareMessage(message, userId);

            RemoteServices.QueueMessage(getCompleteParkOfUser, message);
		}


		public void GetGamePrototypes()
		{
			var message = RemoteServices.CreateMessage();
			getGamePrototypes.PrepareMessage(message);

            RemoteServices.QueueMessage(getGamePrototypes, message);
		}

		public void ExecuteBatch(List<Dictionary<string, object>> batchData, string id)
		{
			var message = RemoteServices.CreateMessage();
			// Sends the batch data, a fixed 0 and the batch id, in that order.
			executeBatch.PrepareMessage(message, batchData, 0, id);

            RemoteServices.QueueMessage(executeBatch, message);
		}

        public void GetParkSimulation(IEnumerable<EmployeeNetwork> employeeNetwork = null)
        {
            var message = RemoteServices.CreateMessage();
            // Passes a fixed 0 and the employee network, which may be null.
            getParkSimulation.PrepareMessage(message, 0, employeeNetwork);

            RemoteServices.QueueMessage(getParkSimulation, message);
        }

		public void GetParkState(int parkId) {
			var message = RemoteServices.CreateMessage();
			getParkState.PrepareMessage(message, parkId);

			RemoteServices.QueueMessage(getParkState, message);
		}

		/// <summary>
		/// The landmark id is the only argument sent.
		/// </summary>
		public void RechargeLandmark(int landmarkId) {
			var message = RemoteServices.CreateMessage();
			rechargeLandmark.PrepareMessage(message, landmarkId);

			RemoteServices.QueueMessage(rechargeLandmark, message);
		}

	}
}
