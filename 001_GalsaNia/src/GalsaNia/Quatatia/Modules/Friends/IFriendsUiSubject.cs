namespace GalsaNia.Quatatia.Modules.Friends
{
    public delegate void FriendVisitReturn(IFriendsUiSubject subject);

    /// <summary>
    /// A visit to a friend's park as the friends UI sees it: the friend, the chores done out of
    /// all, and the way back.
    /// </summary>
    public interface IFriendsUiSubject
    {
        event FriendVisitReturn OnJobDone;

        event FriendVisitReturn OnReturn;

        IFriend Friend { get; }

        int TotalJobs { get; }

        int JobsDone { get; }

        void GoBack();

        void FocusPin();
    }
}
