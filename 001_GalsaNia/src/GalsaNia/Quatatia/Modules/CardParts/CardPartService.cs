/*
 * Wraps the two trade web calls for card parts. Each call object is created once and kept in a
 * public field so that CardPartManager can attach completion and error handlers, and replies
 * arrive through those events rather than as return values. The methods only build, prepare and
 * queue a message, and the redeem message carries the part card's id.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.CardParts.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.CardParts
{
    public class CardPartService : BaseService
    {
        public CardPartService(IRemoteServices remoting) : base(remoting, "trade") 
        {
            getCardParts = new UpJsonCall<GetCardPartsResponse>(this, "getCardParts");
            redeemParts = new UpJsonCall<RedeemPartsResponse>(this, "redeemParts");
        }

        public void GetCardParts()
        {
            var msg = RemoteServices.CreateMessage();
            getCardParts.PrepareMessage(msg);
            RemoteServices.QueueMessage(getCardParts, msg);
        }

        public void RedeemParts(int cardId)
        {
            var msg = RemoteServices.CreateMessage();
            redeemParts.PrepareMessage(msg, cardId);
            RemoteServices.QueueMessage(redeemParts, msg);
        }

        public UpJsonCall<GetCardPartsResponse> getCardParts;
        public UpJsonCall<RedeemPartsResponse> redeemParts;
    }
}
