/*
 * Client for the remote Payment service's trade calls. Each method builds a JSON call named after
 * the server method and passes its arguments in order, along with the result callback and an
 * optional error callback.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Cards;


namespace GalsaNia.Quatatia.Modules.Trade.Payment
{
	public class TradePaymentService : BaseService
	{
		public TradePaymentService (IRemoteServices remoting) : base (remoting, "Payment") {}



		/// <summary>
		/// Arguments are sent positionally, so their order must match the server's insertTradeOffer
		/// parameters.
		/// </summary>
		public void InsertTradeOffer(int offerId, int requestId, string slotType, bool randomTrade, int friendId, Action<InsertTradeOfferResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			UpJsonCall<InsertTradeOfferResponse> call = new UpJsonCall<InsertTradeOfferResponse> (this, "insertTradeOffer");
			call.Call(resultCallback, errorCallback, offerId, requestId, slotType, randomTrade, friendId);
		}

		/// <summary>
		/// Sends the offer id, then the offered card id, the requested card id and the slot type,
		/// in that order.
		/// </summary>
		public void AcceptTradeOffer(int offerId, int offeredCardId, int requestedCardId, string slotyType, Action<AcceptTradeOfferResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			UpJsonCall<AcceptTradeOfferResponse> call = new UpJsonCall<AcceptTradeOfferResponse> (this, "acceptTradeOffer");
			call.Call(resultCallback, errorCallback, offerId, offeredCardId, requestedCardId, slotyType);
		}

		public void AccelerateTradeSlot (int tradeSlotId, Action<FinishTradeslotCooldownResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			UpJsonCall<FinishTradeslotCooldownResponse> call = new UpJsonCall<FinishTradeslotCooldownResponse> (this, "accelerateTradeSlot");
			call.Call(resultCallback, errorCallback, tradeSlotId);
		}
	}
}
