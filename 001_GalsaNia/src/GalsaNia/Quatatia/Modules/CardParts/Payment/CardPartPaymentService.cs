/*
 * Payment web service that asks the server to complete a part card. Each call builds a fresh call
 * object and passes the card id, sending the reply or the error to the given callbacks, which
 * CompleteCardPartsRequest supplies.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.CardParts.Payment
{
	public class CardPartPaymentService : BaseService
	{
        public CardPartPaymentService(IRemoteServices remoting) : base(remoting, "Payment") { }

		public void CompleteCardParts (int cardId, Action<CompleteCardPartsResponse> resultCallback, 
			Action<WebError> errorCallback = null)
        {
			var call = new UpJsonCall<CompleteCardPartsResponse>(this, "completeCardParts");
			call.Call(resultCallback, errorCallback, cardId);
        }
	}


	public class CompleteCardPartsResponse : PaymentResponse
	{
		public JToken Data { get; set; }
	}
}
