/*
 * Client wrapper for the remote "trade" service. Each call object is created once in the
 * constructor and reused for every request. Every public method builds a fresh message, lets the
 * call object fill it with its arguments, and passes it to RemoteServices.QueueMessage. Only
 * getInsertPrice has a typed response (GetInserPriceResponse, with a price and an identifier); the
 * other calls use raw JToken.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Trade
{
	public class TradeService : BaseService			
	{
		public TradeService(IRemoteServices remoting) : base(remoting, "trade")			
		{
			getTradeSlots = new UpJsonCall<JToken>(this, "getTradeSlots");
			cancelOffer = new UpJsonCall<JToken>(this, "cancelOffer");
			getOffers = new UpJsonCall<JToken>(this, "getOffers");
			getInsertPrice = new UpJsonCall<GetInserPriceResponse>(this, "getInsertPrice");
			declineOffer = new UpJsonCall<JToken>(this, "declineOffer");
		}			
	
		public UpJsonCall<JToken> getTradeSlots;	
		
		public void GetTradeSlots()			
		{
			var msg = RemoteServices.CreateMessage();
			getTradeSlots.PrepareMessage(msg);
			RemoteServices.QueueMessage(getTradeSlots, msg);
		}		
		
		public UpJsonCall<JToken> cancelOffer;	
		public void CancelOffer(int offerId)			
		{
			var msg = RemoteServices.CreateMessage();
			// The offer id is the only argument placed in the message.
			cancelOffer.PrepareMessage(msg, offerId);
			RemoteServices.QueueMessage(cancelOffer, msg);
		}		
	
		public UpJsonCall<JToken> getOffers;	
		public void GetOffers(bool groupMode, bool onlyFriends, bool ignoreRandomTrades, List<int> ownCards, List<int> requestedCards)			
		{
			var msg = RemoteServices.CreateMessage();
			// Arguments are passed by position in this order, so reordering them changes what is
			// sent.
			getOffers.PrepareMessage(msg, groupMode, onlyFriends, ignoreRandomTrades, ownCards, requestedCards);
			RemoteServices.QueueMessage(getOffers, msg);
		}

		public UpJsonCall<GetInserPriceResponse> getInsertPrice;
		public void GetInserPrice() {
				var msg = RemoteServices.CreateMessage();
				getInsertPrice.PrepareMessage(msg);
				RemoteServices.QueueMessage(getInsertPrice, msg);
		}
		
		public UpJsonCall<JToken> declineOffer;	
		public void DeclineOffer(int offerId)			
		{
			var msg = RemoteServices.CreateMessage();
			declineOffer.PrepareMessage(msg, offerId);
			// Same create, prepare and queue sequence as CancelOffer, using the declineOffer call.
			RemoteServices.QueueMessage(declineOffer, msg);
		}
	}

	/// <summary>
	/// Response type of getInsertPrice: a price and an identifier returned with it.
	/// </summary>
	public class GetInserPriceResponse{
		public GalsaNia.Quatatia.Payment.VOPrice Price {get; set; }
		public string Identifier {get; set; }

	}
}
