/*
 * Wraps the two remote calls of the "Breeding" backend service. Each public method creates a web
 * message, fills it through the matching call object and queues it. Results arrive as the
 * OnComplete or OnError events of the public call fields, which BreedingManager subscribes to.
 */
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Breeding.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Breeding {

    public class BreedingService : BaseService
    {
        public UpJsonCall<List<VOBreedingProcess>> getBreedings;
        public UpJsonCall<RollFinishedBreedingResponse> rollFinishedBreeding;

        public BreedingService(IRemoteServices remoting) : base(remoting, "Breeding")
        {
            getBreedings = new UpJsonCall<List<VOBreedingProcess>>(this, "getBreedings");
            rollFinishedBreeding = new UpJsonCall<RollFinishedBreedingResponse>(this, "rollFinishedBreeding");
        }

        public void GetBreedings()
        {
            WebMessage msg = RemoteServices.CreateMessage();
            getBreedings.PrepareMessage(msg);
            RemoteServices.QueueMessage(getBreedings, msg);
        }

        public void RollFinishedBreeding(int breedingId)
        {
            WebMessage msg = RemoteServices.CreateMessage();
            // The breeding id is the only argument sent.
            rollFinishedBreeding.PrepareMessage(msg, breedingId);
            RemoteServices.QueueMessage(rollFinishedBreeding, msg);
        }
    }
}
