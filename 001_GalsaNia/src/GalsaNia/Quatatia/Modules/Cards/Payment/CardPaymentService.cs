/*
 * Sends card purchase and unlock requests to the remote Payment service. Each method builds a new
 * UpJsonCall for its action and calls it immediately with the card id, plus the amount when
 * buying. The reply or error comes back through the given callbacks.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
    public class CardPaymentService : BaseService
    {
        public CardPaymentService(IRemoteServices remoting) : base(remoting, "Payment")
        {

        }

        public void BuyCard(ICard card, int amount, Action<BuyCardResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            var jsonCall = new UpJsonCall<BuyCardResponse>(this, "buyCard");

            jsonCall.Call(resultCallback, errorCallback, card.Id, amount);
        }

        public void UnlockCard(ICard card, Action<UnlockCardResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            var jsonCall = new UpJsonCall<UnlockCardResponse>(this, "unlockCard");
            jsonCall.Call(resultCallback, errorCallback, card.Id);
        }
    }
}
