/*
 * Runs one visit to a friend's park. Execute shows a loading screen with the friend's name and
 * asks, over the message bus, to switch to the friend's park. Only once that switch calls back
 * does it gather candidate jobs from the friend's entities, choose or clone as many as the
 * friend's JobsSum, mark the first JobsDone of them done, and show their pins. Each task's
 * DoneChanged event respawns a sibling pin, recounts _jobsDone and raises OnJobDone. GoBack hides
 * the pins, starts a coroutine back to the own park and raises OnReturn. _tasks starts empty, so
 * TotalJobs, FocusPin and GoBack work before the switch completes.
 */
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;

internal class FriendParkVisit : IFriendsUiSubject
{
    private readonly int _friendParkId;
    private readonly IMessageBus _messageBus;
    private readonly IInstanceManager _instanceManager;
    private FriendTask[] _tasks;
    /// <summary>
    /// Count of tasks currently marked done; it is reset in SpawnTasks and recounted on every task
    /// change.
    /// </summary>
    private int _jobsDone;

    public event FriendVisitReturn OnJobDone { add { OnJobDoneInvoker += value; } remove { OnJobDoneInvoker -= value; } }

    public event FriendVisitReturn OnReturn { add { OnReturnInvoker += value; } remove { OnReturnInvoker -= value; } }

    protected virtual void OnOnJobDone(IFriendsUiSubject subject)
    {
        FriendVisitReturn handler = OnJobDoneInvoker;
        if (handler != null) handler(subject);
    }

    protected virtual void OnOnReturn(IFriendsUiSubject subject)
    {
        FriendVisitReturn handler = OnReturnInvoker;
        if (handler != null) handler(subject);
    }

    private event FriendVisitReturn OnJobDoneInvoker;
    private event FriendVisitReturn OnReturnInvoker;

    private IFriend _friend;

    public IFriend Friend
    {
        get { return this._friend; }
        private set { this._friend = value; }
    }



    public FriendParkVisit(IFriend friend, IMessageBus messageBus, IInstanceManager instanceManager)
    {
        _friendParkId = friend.UserId;
        _messageBus = messageBus;
        _instanceManager = instanceManager;
        _tasks = new FriendTask[0];
        this.Friend = friend;
    }

    public void Execute()
    {
        // The friend's name is set on the loading message so the screen can show whose park is
        // loading.
        _messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this)
        {
            UserName = _friend.Name
        }
);

        // Tasks are spawned inside the callback because the friend's entities are read from
        // _instanceManager.Friend only after the park has switched.
        SwitchToFriendPark(() =>
        {
            _tasks = SpawnTasks();
            foreach (var task in _tasks)
            {
                task.Spawn();
            }
        });
    }

    public void GoBack()
    {
        foreach (var task in _tasks)
        {
            task.RemovePin();
        }
        // The switch runs as a coroutine, so this method returns and raises OnReturn before the
        // park has actually changed.
        ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(SwitchToOwnPark());
        OnOnReturn(this);
    }

    public void FocusPin()
    {
        // Focuses the first task in array order that is not done; when all are done, or none
        // exist, nothing happens.
        FriendTask focusTask = _tasks.FirstOrDefault(each => !each.Done);
        if (focusTask != null)
        {
            focusTask.Focus();
        }
    }

    private IEnumerator SwitchToOwnPark()
    {
        _messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));
        // Waits two frames after showing the loading screen before the switch message is
        // published; the screen is hidden in the switch callback.
        yield return null;
        yield return null;
        _messageBus.Publish(new SwitchToOwnParkMessage(this, () => { _messageBus.Publish<HideLoadingScreenMessage>(new HideLoadingScreenMessage(this)); }, 0f));
    }

    private FriendTask[] SpawnTasks()
    {
        _jobsDone = 0;
        var tasks = _instanceManager.Friend.EntityManager
            .GetEntities()
            .SelectMany(each => each.GetModules<IFriendJobProvider>())
            .ToArray();

        IEnumerable<FriendTask> potentialTasks = tasks.SelectMany(each => each.GetPotentialFriendJobs());
        FriendTask[] allPotentialTasks = potentialTasks.ToArray();

        FriendTask[] selectedTasks;

        // With enough candidates, JobsSum distinct ones are picked at random; otherwise the
        // candidates are repeated by GetClones.
        if (allPotentialTasks.Length >= Friend.JobsSum)
        {
            selectedTasks = allPotentialTasks.GetRandomDistinctElements(Friend.JobsSum).ToArray();
        }
        else
        {
            // There are fewer possible tasks than we should return, fill up with clones!
            selectedTasks = GetClones(allPotentialTasks);
        }

        int depth = 0;
        foreach (var task in selectedTasks)
        {
            task.Entity.AddModule(task);
            // The first Friend.JobsDone tasks are marked done. For example, JobsSum 5 and JobsDone
            // 2 marks tasks one and two. This happens before DoneChanged is subscribed, so this
            // setup does not trigger OnFriendTaskDone.
            if (_jobsDone < Friend.JobsDone)
            {
                _jobsDone++;
                task.Done = true;
            }
            // Depth numbers the tasks 1, 2, 3 and so on, and is part of each task's pin name, so
            // clones of one job get distinct pins.
            task.Depth = ++depth;
            task.DoneChanged += OnFriendTaskDone;
        }

        return selectedTasks;
    }

    private FriendTask[] GetClones(FriendTask[] source)
    {
        if (source.Length == 0)
        {
            return new FriendTask[0];
        }
        // Candidates are cycled by index modulo their count. For example, 2 candidates and JobsSum
        // 5 give source indices 0, 1, 0, 1, 0.
        FriendTask[] result = new FriendTask[Friend.JobsSum];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = source[i % source.Length].Clone();
        }
        return result;
    }

    private void OnFriendTaskDone(object sender, EventArgs e)
    {
        FriendTask senderTask = sender as FriendTask;

        if (senderTask != null)
        {
            // When any task changes its Done state, the first other task with the same Owner is
            // spawned. Spawn shows its pin only if that task is not done.
            List<FriendTask> ownerTasks = _tasks.Where(each => each.Owner == senderTask.Owner && each != senderTask).ToList();
            if (ownerTasks.Count > 0)
            {
                ownerTasks.ElementAt(0).Spawn();
            }
        }

        // Recounted from the tasks rather than incremented, so a task set back to not done lowers
        // the count too.
        _jobsDone = this._tasks.Count(each => each.Done);


        OnOnJobDone(this);
    }

    private void SwitchToFriendPark(Action onSwitched)
    {
        _messageBus.Publish<SwitchToFriendParkMessage>(new SwitchToFriendParkMessage(this, this._friendParkId, onSwitched));
    }

    // IFriendsUiSubject

    public int TotalJobs { get { return _tasks.Length; } }
    public int JobsDone { get { return _jobsDone; } }


    internal void UpdateJobs(int jobsDone)
    {
        // Toggles tasks in array order until the count matches. For example, 4 requested with 2
        // done marks two more done; 1 requested with 3 done clears two. Each toggle raises
        // DoneChanged, which recounts _jobsDone.
        int diff = jobsDone - _jobsDone;
        while (diff-- > 0)
        {
            _tasks.FirstOrDefault(each => !each.Done).Done = true;
        }
        while (++diff < 0)
        {
            _tasks.FirstOrDefault(each => each.Done).Done = false;
        }
    }
}
