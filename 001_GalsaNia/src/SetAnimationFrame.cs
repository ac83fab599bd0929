/*
 * Object model built from an animation graph. AnimationSet parses its animations, each
 * SetAnimation parses its frames and transitions, and every child keeps a reference to its parent.
 * A frame starts without a sprite. When one is assigned, the frame runs its queued initialization
 * callbacks once and notifies OnSpriteUpdate. Transitions store their target as a name and resolve
 * it through the owning set on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;
using UnityEngine;

public class SetAnimationFrame
{
    private readonly string _name;
    private readonly string _atlasName;
    private Sprite _sprite;
    private readonly SetAnimation _animation;
    /// <summary>
    /// Created on first queued callback and set back to null once the callbacks have run.
    /// </summary>
    private LinkedList<Action<Sprite>> _initTargets;
    private bool _isInitialized;
    public SpriteUpdatedDelegate OnSpriteUpdate;

    public delegate void SpriteUpdatedDelegate(Sprite s);

    public SetAnimationFrame(IGraphSerializer graphSerializer, SetAnimation animation)
    {
        _animation = animation;
        _name = graphSerializer.GetAttribute("name", string.Empty);
        _atlasName = graphSerializer.GetAttribute("atlas", string.Empty);
    }

    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Runs the callback at once if a sprite is already present; otherwise queues it until a
    /// non-null sprite is set.
    /// </summary>
    public void AddInitializationTarget(Action<Sprite> onInitialized)
    {
        if(_sprite != null)
        {
            onInitialized(_sprite);
            return;
        }

        AddToInitList(onInitialized);
    }

    private void AddToInitList(Action<Sprite> onInitialized)
    {
        if(_initTargets == null) _initTargets = new LinkedList<Action<Sprite>>();

        _initTargets.AddLast(onInitialized);
    }

    public Sprite Sprite
    {
        get { return _sprite; }
        // A non-null sprite marks the frame initialized and runs the callbacks with it first. Only
        // afterwards is a sprite with near-zero width or height cleared, so the getter and
        // OnSpriteUpdate see null while IsInitialized stays true. Setting null still fires
        // OnSpriteUpdate.
        set
        {
            _sprite = value;
            
            if(_sprite != null)
            {
                _isInitialized = true;
                InvokeInitTargets();

                if(_sprite.rect.width <= 0.0001f || _sprite.rect.height < 0.0001f)
                {
                    _sprite = null;
                }
            }

            if(OnSpriteUpdate != null)
            {
                OnSpriteUpdate(_sprite);
            }
        }
    }

    public bool IsInitialized { get { return _isInitialized; } }

    private void InvokeInitTargets()
    {
        if(_initTargets == null) return;

        // Callbacks run in the order added, and the list is then dropped so each runs once.
        foreach(var each in _initTargets)
        {
            each(_sprite);
        }
        _initTargets = null;
    }

    public SetAnimation Animation { get { return _animation; } }

    public string AtlasName { get { return _atlasName; } }
}

public class AnimationSet
{
    private readonly Dictionary<string, SetAnimation> _animations;
    private readonly string[] _atlasNames;
    private readonly float _fps;
    private readonly bool _patch;
    private readonly string[] _idleAtlasNames;
    private string _target;
    private float _delay;

    public AnimationSet(IGraphSerializer graphSerializer)
    {
        _target = graphSerializer.GetAttribute("target", string.Empty);
        // Defaults to 15 frames per second when the attribute is absent.
        _fps = float.Parse(graphSerializer.GetAttribute("fps", "15.0"));

        // Keyed by animation name, so ToDictionary throws on a duplicate name.
        _animations = graphSerializer.GetChildNode("animations").GetChildNodes().Select
            (
                each => new SetAnimation(each, this)

            ).ToDictionary(each => each.Name);

        _idleAtlasNames = graphSerializer.GetChildNode("idleAtlasses").GetChildNodes().Select
        (
            each => each.GetAttribute("name", string.Empty)
        ).ToArray();

        // Idle atlases come first, then special ones. The repository requests every name in this
        // list.
        _atlasNames = _idleAtlasNames.Concat
        (
            graphSerializer.GetChildNode("specialAtlasses").GetChildNodes().Select
            (
                each => each.GetAttribute("name", string.Empty)
            )
        ).ToArray();

        _patch = bool.Parse(graphSerializer.GetAttribute("isPatch", "false"));
        // Added up with the deltaTime passed to Advance, so it is in the same units.
        _delay = float.Parse(graphSerializer.GetAttribute("delay", "0"));
    }

    public string[] IdleAtlasNames
    {
        get { return _idleAtlasNames; }
    }

    public IEnumerable<SetAnimation> Animations
    {
        get { return _animations.Values; }
    }

    public IEnumerable<string> AtlasNames
    {
        get { return _atlasNames; }
    }

    public float Fps
    {
        get { return _fps; }
    }

    public bool Patch { get { return _patch; } }
    public string Target { get { return _target; } }
    public float Delay { get { return _delay; } }
}

public class SetAnimationTransition
{
    private readonly string _target;
    private readonly float _probability;
    private readonly SetAnimation _animation;

    public SetAnimationTransition(IGraphSerializer graphSerializer, SetAnimation animation)
    {
        _animation = animation;
        _target = graphSerializer.GetAttribute("target", string.Empty);
        // The default of -1 puts a missing probability in the fallback group, which is at or below
        // zero.
        _probability = float.Parse(graphSerializer.GetAttribute("prob", "-1.0"));
    }

    /// <summary>
    /// Looked up on each read, and First throws if the set has no animation of that name.
    /// </summary>
    public SetAnimation Target { get { return _animation.Set.Animations.First(each => each.Name == _target); } }
    public float Probability { get { return _probability; } }
    public SetAnimation Animation { get { return _animation; } }
}

public class SetAnimation
{
    private readonly string _name;
    private readonly bool _isIdle;
    private readonly SetAnimationFrame[] _frames;
    private readonly SetAnimationTransition[] _transitions;
    private readonly AnimationSet _set;

    public SetAnimation(IGraphSerializer graphSerializer, AnimationSet set)
    {
        _set = set;
        _name = graphSerializer.GetAttribute("name", string.Empty);
        _isIdle = bool.Parse(graphSerializer.GetAttribute("isIdle", "false"));
        _frames = graphSerializer.GetChildNode("frames").GetChildNodes().Select
            (
                each => new SetAnimationFrame(each, this)
            )
            .ToArray();

        _transitions = graphSerializer.GetChildNode("transitions").GetChildNodes().Select
            (
                each => new SetAnimationTransition(each, this)
            )
            .ToArray();
    }

    public string Name
    {
        get { return _name; }
    }

    public bool IsIdle
    {
        get { return _isIdle; }
    }

    public IList<SetAnimationFrame> Frames
    {
        get { return _frames; }
    }

    public AnimationSet Set
    {
        get { return _set; }
    }

    public SetAnimationTransition[] Transitions
    {
        get { return _transitions; }
    }

    /// <summary>
    /// True once every frame has received a non-null sprite, and also true for an animation with no
    /// frames.
    /// </summary>
    public bool FullyLoaded { get { return _frames.All(each => each.IsInitialized); } }
}
