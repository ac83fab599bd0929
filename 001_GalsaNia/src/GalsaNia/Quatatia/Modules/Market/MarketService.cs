/*
 * Wraps the three calls of the remote "market" service. Each public method creates a web message,
 * fills in the call's arguments and queues it. Results come back through the matching call
 * object's OnComplete or OnError events, which MarketManager subscribes to.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Market
{
	public class MarketService : BaseService
	{
		/// <summary>
		/// Each call object is typed with the response it deserializes, and each one raises its own
		/// completion event.
		/// </summary>
		public UpJsonCall<VOMarketShelf[]> getMarketSlots;
		public UpJsonCall<List<JToken>> getMarketSlotsForBuilding;
		public UpJsonCall<ChangeMarketShelfResponse> changeMarketShelf;

		public MarketService(IRemoteServices remoting)
			: base(remoting, "market")
		{
			getMarketSlots = new UpJsonCall<VOMarketShelf[]>(this, "getMarketSlots");
			changeMarketShelf = new UpJsonCall<ChangeMarketShelfResponse>(this, "changeMarketShelf");
			getMarketSlotsForBuilding = new UpJsonCall<List<JToken>>(this, "getMarketSlotsForBuilding");
		}

		public void GetMarketSlots()
		{
			WebMessage webMessage = RemoteServices.CreateMessage();
			getMarketSlots.PrepareMessage(webMessage);
			RemoteServices.QueueMessage(getMarketSlots, webMessage);
		}

		public void GetMarketSlotsForBuilding(int buildingInstanceId)
		{
			WebMessage webMessage = RemoteServices.CreateMessage();
			getMarketSlotsForBuilding.PrepareMessage(webMessage, buildingInstanceId);
			RemoteServices.QueueMessage(getMarketSlotsForBuilding, webMessage);
		}

		public void ChangeMarketShelf(int shelfId, int productId, int stock, MarketSellType sellType)
		{
			WebMessage webMessage = RemoteServices.CreateMessage();
			// Arguments are sent in shelf, product, stock, sell-type order, with the sell type as
			// its enum name in lower case.
			changeMarketShelf.PrepareMessage(webMessage, shelfId, productId, stock, sellType.ToString().ToLower());
			RemoteServices.QueueMessage(changeMarketShelf, webMessage);
		}
	}
}
