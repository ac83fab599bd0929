/*
 * Client for the remote "Upgrades" service. AssumeUpgradeFinished puts the upgrade id into a new
 * message and queues the assumeUpgradeFinished call. Results are delivered through that call's
 * OnComplete and OnError events.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeService : BaseService
    {

        public UpJsonCall<AssumeUpgradeFinishedResponse> assumeUpgradeFinished;


        public UpgradeService(IRemoteServices remoting)
            : base(remoting, "Upgrades")
        {
            assumeUpgradeFinished = new UpJsonCall<AssumeUpgradeFinishedResponse>(this, "assumeUpgradeFinished");
        }

        public void AssumeUpgradeFinished(int upgradeId)
        {
            var msg = RemoteServices.CreateMessage();
            assumeUpgradeFinished.PrepareMessage(msg, upgradeId);

            RemoteServices.QueueMessage(assumeUpgradeFinished, msg);
        }
    }
}
