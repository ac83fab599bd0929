/*
 * A job placed on a game entity while visiting a friend's park, shown as a pin on the PinModule of
 * its Owner entity. The pin name is the job type followed by the depth, so clones of one job at
 * different depths get separate pins. Setting Done hides or shows that pin, runs the optional
 * click callback when the task becomes done, and raises DoneChanged. A pin click reaches
 * CommitPinAction, which marks the task done only when the pin name matches. Owner is not set in
 * this class and must be assigned before Spawn, RemovePin or VisiblePins are used.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Effects;

public class FriendTask : IGameEntityModule, IPinActionHandler
{
    public delegate void OnClickDelegate();

    private string _jobType;
    private GameEntity _entity;
    private IMessageBus _messageBus;
    private bool _done;
    private int _depth;
    private OnClickDelegate _onClick;
    private EffectConfig _effectConfig;
    private GameEntity _owner;

    public FriendTask(string jobType, GameEntity entity, IMessageBus messageBus, EffectConfig effect, OnClickDelegate onClick = null)
    {
        _jobType = jobType;
        _entity = entity;
        _messageBus = messageBus;
        _onClick = onClick;
        _effectConfig = effect;
    }

    /// <summary>
    /// Used only by Clone, which fills in the fields directly.
    /// </summary>
    private FriendTask() { }

    public event EventHandler DoneChangedInvoker;
    public event EventHandler DoneChanged { add { DoneChangedInvoker += value; } remove { DoneChangedInvoker -= value; } }

    protected virtual void OnDoneChanged()
    {
        EventHandler handler = DoneChangedInvoker;
        if (handler != null) handler(this, EventArgs.Empty);
    }

    public int Depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    public bool Done
    {
        get { return _done; }
        set
        {
            // Setting the same value returns early, so the callback and DoneChanged do not repeat.
            if (_done == value)
            {
                return;
            }

            // The new state is kept and DoneChanged is raised even when Owner is null; only the
            // pin update is skipped, with a warning logged.
            _done = value;
            if (Owner != null)
            {
                if (_done)
                {
                    if (_onClick != null)
                    {
                        _onClick();
                    }
                    // The pin name is _jobType + _depth. For example, job type "a" at depth 3
                    // gives the pin "a3", and CommitPinAction checks for that same name.
                    Owner.GetModule<PinModule>().HidePin(_jobType + _depth);
                }
                else
                {
                    Owner.GetModule<PinModule>().ShowPin(new PinConfig(_jobType + _depth, null, float.PositiveInfinity)
                    {
                        IconPath = "Pins/pin_icon_" + _jobType
                    }
                    , _depth);
                }
            }
            else
            {
                Logger.Log("Owner for friendtask was not set properly", LogLevel.Warning);
            }
            OnDoneChanged();
        }
    }

    public void Spawn()
    {
        // A task that is already done gets no pin, so spawning a sibling after completion shows
        // only unfinished work.
        if (!_done)
        {
            Owner.GetModule<PinModule>().ShowPin(new PinConfig(_jobType + _depth, null, float.PositiveInfinity)
            {
                IconPath = "Pins/pin_icon_" + _jobType
            }
            , _depth);
        }
    }

    public Cell GetPinCell()
    {
        return _entity.Spatial.Cell;
    }

    public GameEntity Entity { get { return _entity; } }
    /// <summary>
    /// Lists every visible pin on the owner entity, including pins of other tasks that share that
    /// owner.
    /// </summary>
    public IEnumerable<PinConfig> VisiblePins { get { return Owner.GetModule<PinModule>().VisiblePins; } }

    public float GetOffsetX()
    {
        return 0f;
    }

    public float GetOffsetY()
    {
        return 0f;
    }

    public void RemovePin()
    {
        Owner.GetModule<PinModule>().HidePin(_jobType);
    }

    public void Focus()
    {
        _messageBus.Publish(new FocusMessage(this.GetPinCell(), this));
    }

    /// <summary>
    /// The copy has no Owner and no DoneChanged subscribers; callers must set Owner and subscribe
    /// again.
    /// </summary>
    public FriendTask Clone()
    {
        return new FriendTask()
        {
            _done = this._done,
            _entity = this._entity,
            _jobType = this._jobType,
            _messageBus = this._messageBus,
            _depth = this._depth,
            _onClick = this._onClick,
            _effectConfig = this._effectConfig
        };
    }

    public GameEntity Owner
    {
        get { return _owner; }
        set { _owner = value; }
    }

    public void CommitPinAction(string pinName)
    {
        // Clicks on other pins, or on a task that is already done, are ignored.
        if (_done || pinName != _jobType + _depth) return;
        this.Done = true;
    }
}
