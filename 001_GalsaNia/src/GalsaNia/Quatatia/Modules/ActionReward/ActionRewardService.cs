/*
 * Sends calls to the remote reward service. Each public method builds a fresh message, lets the
 * matching UpJsonCall write its arguments, and hands both to RemoteServices to queue. Nothing is
 * sent or answered inside these methods. The constructor must have created the three call fields
 * before any method runs.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.ActionReward.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.ActionReward
{
    /// <summary>
    /// Queues reward requests to the remote "ActionReward" service; the reply arrives through the
    /// matching call field.
    /// </summary>
    public class ActionRewardService : BaseService
    {
        /// <summary>
        /// Each UpJsonCall is tied to this service and to the remote method name it calls.
        /// </summary>
        public ActionRewardService(IRemoteServices remoting) : base(remoting, "ActionReward")
        {
            getConditionRewards = new UpJsonCall<GetConditionRewardsResponse>(this, "getConditionRewards");
            pickupConditionReward = new UpJsonCall<PickupConditionRewardResponse>(this, "pickupConditionReward");
            getRewardsForAction = new UpJsonCall<GetRewardsForActionResponse>(this, "getRewardsForAction");
        }

        #region actions

        /// <summary>
        /// Created once in the constructor and reused for every request of their kind.
        /// </summary>
        public UpJsonCall<GetConditionRewardsResponse> getConditionRewards;
        public UpJsonCall<PickupConditionRewardResponse> pickupConditionReward;
        public UpJsonCall<GetRewardsForActionResponse> getRewardsForAction;

        public void GetConditionRewards()
        {
            // A new message for each request, so queued requests do not share one.
            WebMessage msg = RemoteServices.CreateMessage();

            getConditionRewards.PrepareMessage(msg);

            RemoteServices.QueueMessage(getConditionRewards, msg);
        }

        public void PickupConditionReward(int id)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            // The reward id is the only argument sent.
            pickupConditionReward.PrepareMessage(msg, id);

            RemoteServices.QueueMessage(pickupConditionReward, msg);
        }

        public void GetRewardsForAction(int actionId)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            // The action id is the only argument sent.
            getRewardsForAction.PrepareMessage(msg, actionId);

            RemoteServices.QueueMessage(getRewardsForAction, msg);
        }

        #endregion
    }
}
