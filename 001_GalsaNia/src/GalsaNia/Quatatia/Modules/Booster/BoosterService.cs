/*
 * Wraps the Booster remote service. Each public method creates a message, fills it through the
 * matching UpJsonCall with its arguments, and queues it on the remote services. No method returns
 * anything; results and errors arrive through each call object's OnComplete and OnError events,
 * which BoosterManager subscribes to. The call objects are public fields so that subscribers can
 * reach those events.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Booster.DataTransfer;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterService : BaseService
    {
        /// <summary>
        /// One call object per remote method, created once and reused for every request of that
        /// kind.
        /// </summary>
        public UpJsonCall<GetBoosterCountResponse> getBoosterCount;
        public UpJsonCall<GetOpenBoosterResponse> getOpenBooster;
        public UpJsonCall<RevealCardResponse> revealCard;
        public UpJsonCall<SuccessResponse> openBooster;
        public UpJsonCall<List<RevealCardResponse>> revealRandomBoosterCards;
        public UpJsonCall<List<VOCard>> redeemCards;

        public BoosterService(IRemoteServices remoting)
            : base(remoting, "Booster")
        {
            getBoosterCount = new UpJsonCall<GetBoosterCountResponse>(this, "getBoosterCount");
            getOpenBooster = new UpJsonCall<GetOpenBoosterResponse>(this, "getOpenBooster");
            revealCard = new UpJsonCall<RevealCardResponse>(this, "revealCard");
            openBooster = new UpJsonCall<SuccessResponse>(this, "openBooster");
            revealRandomBoosterCards = new UpJsonCall<List<RevealCardResponse>>(this, "revealRandomBoosterCards");
            // RedeemCards goes to the remote method endBoosterGame.
            redeemCards = new UpJsonCall<List<VOCard>>(this, "endBoosterGame");
        }


        public void GetBoosterCount()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            getBoosterCount.PrepareMessage(msg);

            RemoteServices.QueueMessage(getBoosterCount, msg);
        }

        public void OpenBooster(int qualityId)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            openBooster.PrepareMessage(msg, qualityId);

            RemoteServices.QueueMessage(openBooster, msg);
        }

        public void GetOpenBooster()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            getOpenBooster.PrepareMessage(msg);

            RemoteServices.QueueMessage(getOpenBooster, msg);
        }

        public void RevealCard(int boosterId, int slotId)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            // Arguments are passed in the order boosterId, then slotId.
            revealCard.PrepareMessage(msg, boosterId, slotId);

            RemoteServices.QueueMessage(revealCard, msg);
        }

        public void RevealRandomCards(int boosterId)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            revealRandomBoosterCards.PrepareMessage(msg, boosterId);

            RemoteServices.QueueMessage(revealRandomBoosterCards, msg);
        }

        public void RedeemCards(int boosterId)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            redeemCards.PrepareMessage(msg, boosterId);

            RemoteServices.QueueMessage(redeemCards, msg);
        }
    }
}
