/*
 * Client wrapper for the remote "Payment" service. Each public method builds an UpJsonCall named
 * after a remote method and passes its arguments as a positional object array. The parsed response
 * goes to the caller's result callback, and a WebError goes to the error callback.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Friends.Payment
{
    public class FriendsPaymentService : BaseService
    {
        public const string BUY_OPTION_COMPLETE_JOBS = "complete_friend_jobs";
        public const string BUY_OPTION_COMPLETE_ALL_FRIENDS_JOBS = "complete_all_friend_jobs";

        public FriendsPaymentService(IRemoteServices remoting) : base(remoting, "Payment")
        {

        }

        public void CompleteFriendJobs(int userId, System.Action<CompleteFriendJobsResponse> resultCallback, System.Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<CompleteFriendJobsResponse>(this, "completeFriendJobs");
            // The user id is the only positional argument sent with the remote call.
            call.Call(resultCallback, errorCallback, new object[] { userId });
        }


        public void CompleteAllFriendJobs(Action<CompleteAllFriendJobsResponse> resultCallback, Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<CompleteAllFriendJobsResponse>(this, "completeAllFriendJobs");
            // An empty array sends the remote call with no positional parameters.
            call.Call(resultCallback, errorCallback, new object[0]);
        }
    }
}
