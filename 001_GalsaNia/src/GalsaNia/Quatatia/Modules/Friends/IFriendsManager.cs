/*
 * Declares the friends service. It covers the friend list, stars, invites, inbox and outbox
 * paging, sending and deleting messages, notes and visits. Every method except GetVisitingFriend
 * returns void, so callers get nothing back from those calls directly.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public interface IFriendsManager
    {
        IFriend NextFriendToVisit { get; set; }

        /// <summary>
        /// Refreshs the friends.
        /// </summary>
        void RefreshFriends ();

        /// <summary>
        /// Refresh stars from friends and logs
        /// </summary>
        void RefreshStars();

        /// <summary>
        /// Opens a friend invite.
        /// </summary>
        void OpenFriendInvite ();

        /// <summary>
        /// Removes a friend by iD.
        /// </summary>
        void RemoveFriend (int id);

        /// <summary>
        /// Pages by count and offset. For example, count 20 with offset 40 asks for twenty messages
        /// after the first forty.
        /// </summary>
        void GetOffsettedInboxMessages (int count, int offset);

        void GetOutboxMessages (int count, int offset);
        /// <summary>
        /// The overloads address recipients either by one name string or by an array of int ids.
        /// </summary>
        void SendMessage (string recipient, string subject, string content);
        void SendMessage (int[] recipients, string subject, string content);
        void DeleteMessage (int messageId);
        void DeleteMessages (int[] messageIds);
        void GetMessage (int messageId);
        void UpdateNote (int id, string note);
        void VisitFriend (IFriend iFriend);
        void GetFriendStarLogJobs(IFriend friend);
		IFriendsUiSubject GetVisitingFriend();
        void ValidateInvite(string name);
        void GetInboxMessages();

        /// <summary>
        /// Both take a notification, which fits them to be notification callbacks.
        /// </summary>
        void OnInviteClosed (INotification notification);
        void OnSuggestFriends (INotification notification);

    }
}
