/*
 * Declares friend records, their invitation and message states, and two constants.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum FriendState
    {
        Invite,
        Accepted,
        Deleted
    }

    /// <summary>
    /// Mixes read status with message kinds: Invite and Gift sit beside Unread, Read and Deleted,
    /// with implicit values 0 to 4.
    /// </summary>
    public enum FriendMessageState
    {
        Unread,
        Read,
        Deleted,
        Invite,
        Gift
    }

    public static class FriendsConstants
    {
		public const int JOBS_PER_STAR = 10;
		public const int MAX_ZOO_SIZE = 7;
    }

    /// <summary>
    /// JobsSum and StarIcon are read-only while the other counts are settable, so those two are
    /// produced by the implementation rather than assigned.
    /// </summary>
    public interface IFriend
    {
        int Id { get; set; }
        int UserId { get; set; }
        string Note { get; set; }
        string Name { get; set; }
        int Level { get; set; }
        int Farmsize { get; set; }
        int JobsSum { get; }
        string StarIcon { get; }
        FriendState State { get; set; }
        DateTime Created { get; set; }
        int AvatarId { get; set; }
        int JobsDone { get; set; }
        int JobsOpen { get; set; }
        bool TradingPossible { get; set; }
        bool friend_collected_star { get; set; }
    }
}
