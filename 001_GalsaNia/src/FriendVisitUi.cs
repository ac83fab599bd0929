/*
 * Unity view model for the HUD shown while visiting friends. ParkSwitchedMessage switches between
 * the own-park and friend-park panels and sets Subject to the visiting friend, or clears it.
 * FriendsChangedMessage keeps a copy of the friend list for the next-friend button. While Subject
 * is set, Update rewrites the remaining-jobs text, the job button states and the park label every
 * frame. The public methods are button actions that pass on to the subject, the payment manager or
 * the friends services.
 */
using GalsaNia.Quatatia.Modules.Friends;
using System;
using UnityEngine;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using System.Linq;

internal class FriendVisitUi : ViewModelBehavior
{

    public Text Progress;
    public Button CompleteJobs;
    public Button JobsLeft;
    public Button VisitNextFriendButton;
    public Text FriendsZooLabel;
    public GameObject FriendParkUi;
    public GameObject OwnParkUi;

    private IFriendsUiSubject _subject;
    private FriendsPaymentService _paymentService;
    private IPaymentManager _paymentManager;
    private ILocalization _loca;
    private IFriendsManager _friends;
    private FriendsService _friendsService;
    /// <summary>
    /// Null until the first FriendsChangedMessage arrives; OnVisitNextFriend does nothing until
    /// then.
    /// </summary>
    private List<IFriend> _friendList;

    public FriendVisitUi()
    {

    }

    public IFriendsUiSubject Subject
    {
        get
        {
            return _subject;
        }
        set
        {
            _subject = value;
        }
    }

    /// <summary>
    /// Resolves the services once, from the locator supplied by the base class.
    /// </summary>
    protected override void registerServices()
    {
        base.registerServices();
        _paymentService = _serviceLocator.GetService<FriendsPaymentService>();
        _paymentManager = _serviceLocator.GetService<IPaymentManager>();
        _loca = _serviceLocator.GetService<ILocalization>();
        _friends = _serviceLocator.GetService<IFriendsManager>();
        _friendsService = _serviceLocator.GetService<FriendsService>();

    }

    protected override void Init()
    {
        base.Init();

        // Both subscriptions are registered for cleanup with the base class.
        AddSubscribtionForCleanup(_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched));
        AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsLoaded));
    }

    private void Update()
    {
        if (Subject == null)
        {
            return;
        }

        // Remaining jobs are TotalJobs minus JobsDone. For example, 5 tasks with 2 done puts "3"
        // into the text under the "count" key.
        Progress.text = _loca.GetString("friend_job_notification_tasks", new string[2] { "count", (this._subject.TotalJobs - this._subject.JobsDone).ToString() });

        // Both job buttons are disabled once JobsDone reaches FriendsConstants.JOBS_PER_STAR.
        CompleteJobs.interactable = this._subject.JobsDone < FriendsConstants.JOBS_PER_STAR;
        JobsLeft.interactable = this._subject.JobsDone < FriendsConstants.JOBS_PER_STAR;

        FriendsZooLabel.text = _loca.GetString("zoo_default_name", new string[] { "username", Subject.Friend.Name });
    }


    public void Leave()
    {
        if (Subject == null)
        {
            throw new System.InvalidOperationException();
        }
        Subject.GoBack();
        // Clearing Subject makes Update stop touching the labels; a second call would throw.
        Subject = null;
    }

    public void FocusPin()
    {
        Subject.FocusPin();
    }

    public void CompleteAllJobs()
    {
        // Uses the "complete_friend_jobs" buy option and this friend's UserId; the payment manager
        // carries out the request.
        IPrice price = _paymentManager.GetBuyOption("complete_friend_jobs");
        CompleteFriendJobsRequest request = new CompleteFriendJobsRequest(Subject.Friend.UserId, price, _paymentService);
        _paymentManager.ExecuteRequest(request);
    }

    public void OnVisitNextFriend()
    {
        if (_friendList == null)
        {
            return;
        }
        List<IFriend> friends = _friendList.FindAll(each => each.State == FriendState.Accepted);
        // Cycles through accepted friends in list order. For example, with 3 accepted friends,
        // index 2 becomes 3 and wraps to 0. A friend missing from the list gives IndexOf -1, which
        // becomes 0.
        int newIndex = friends.IndexOf(Subject.Friend) + 1;
        if (newIndex >= friends.Count)
        {
            newIndex = 0;
        }

        // If this visit changed the number of done jobs and at least one is done, the difference
        // is reported first. For example, 4 done now against 1 stored sends 3. The next friend is
        // only stored then, not visited at once. Otherwise the next friend is visited directly.
        if (Subject.JobsDone != Subject.Friend.JobsDone && Subject.JobsDone > 0)
        {
            _friendsService.JobDone(Subject.Friend.UserId, Subject.JobsDone - Subject.Friend.JobsDone);
            _friends.NextFriendToVisit = friends[newIndex];
        }
        else
        {
            _friends.VisitFriend(friends[newIndex]);
        }
    }

    private void OnParkSwitched(ParkSwitchedMessage obj)
    {
        if (!obj.IsOwn)
        {
            OwnParkUi.SetActive(false);
            FriendParkUi.SetActive(true);
            Subject = _friends.GetVisitingFriend();
            if (_friendList != null)
            {
                // Next-friend is enabled only with more than one accepted friend; if the list has
                // not loaded yet, the button keeps its previous state.
                VisitNextFriendButton.interactable = _friendList.Where(each => each.State == FriendState.Accepted).Count() > 1;
            }
            
        }
        else
        {
            OwnParkUi.SetActive(true);
            FriendParkUi.SetActive(false);
            Subject = null;

            
        }
    }

    private void OnFriendsLoaded(FriendsChangedMessage message)
    {
        // Copied to a list so later changes to the message's collection do not affect it.
        this._friendList = message.Friends.ToList();

    }
}
