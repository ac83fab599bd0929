/*
 * Links a game entity to the visual object that draws it. Assigning Entity once gathers the
 * entity's visual state modules, the child sprite renderers and their SetAnimators. From then on
 * HasStateFlag answers the animators' flag checks, Update moves the object when the entity's grid
 * position changes and asks the shared ObjectsRenderComponent to re-sort, and SetGlobalRenderOrder
 * hands out draw orders. Entity must be set before Start, which reads its state. A message bus
 * subscription, held from Awake to OnDestroy, dims the sprites and plays particles while the
 * entity is in the Moved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Simulation;

public class VisualGameEntityBinding : MonoBehaviour, ISetAnimatorEntityBinding, IVisualPart
{
    /// <summary>
    /// Static, so every binding shares the first renderer found in any binding's parents.
    /// </summary>
    private static ObjectsRenderComponent _objectsRenderer;

    private GameEntity _entity;
    /// <summary>
    /// Last grid position applied to the transform.
    /// </summary>
    private float _lastX;
    private float _lastY;

    IVisualStateProvider[] _visualStateModules;
    private readonly HashSet<string> _namedFlags = new HashSet<string>();
    /// <summary>
    /// One entry per child sprite renderer; the entry is null when that renderer has no
    /// SetAnimator.
    /// </summary>
    SetAnimator[] _animators = new SetAnimator[0];
    private UnityEngine.SpriteRenderer[] _renderers;
    private ParticleSystem _particleSystem;
    private MessageSubscriptionToken _messageToken;

    public bool MayCull = true;

    public int LowestSortValue { get; private set; }
    public int HighestSortValue { get; private set; }

    public UnityEngine.SpriteRenderer[] Renderers
    {
        get { return _renderers; }
        set { _renderers = value; }
    }

    private int _zBias;
    /// <summary>
    /// Reset to -1 whenever this binding is marked dirty.
    /// </summary>
    private int _sortValue = -1;
    private bool _dirty;

    public bool UseSpatialForBounds;
    private Rectangle2D _bounds;
    private int _lastBoundsUpdate;
    /// <summary>
    /// The child visual parts, or this binding alone when it has none.
    /// </summary>
    IVisualPart[] _VisualParts = new IVisualPart[0];

    private bool _onScreen = true;
    private bool _sortingEnabled = true;

    public ObjectsRenderComponent ObjectsRenderer
    {
        get
        {
            if (_objectsRenderer == null)
            {
                _objectsRenderer = GetComponentInParent<ObjectsRenderComponent>();
            }
            return _objectsRenderer;
        }
    }

    public int ZBias
    {
        get
        {
            return _zBias;
        }
        set
        {
            _zBias = value;
        }
    }

    public int SortValue
    {
        get { return _sortValue; }
        set { _sortValue = value; }
    }

    public bool Dirty
    {
        get
        {
            return _dirty;
        }
        set
        {
            _dirty = value;
            // Setting true is a pulse. It flags animator bounds and child parts, clears the sort
            // value, and then resets itself, so the getter reads false again.
            if (_dirty)
            {
                foreach (var animator in _animators)
                {
                    if (animator != null)
                    {
                        animator.ForceBoundsUpdate = true;
                    }
                }

                foreach (var VisualPart in _VisualParts)
                {
                    // This binding is skipped so that a part list holding only itself does not
                    // recurse.
                    if ((VisualPart as VisualGameEntityBinding) != this && VisualPart != null)
                    {
                        VisualPart.Dirty = true;
                    }
                }

                _sortValue = -1;
                _dirty = false;
            }
        }
    }

    public bool OnScreen
    {
        get { return _onScreen; }
        set
        {
            if (value != _onScreen)
            {
                _onScreen = value;
                // Deactivating the object triggers OnDisable, which stops the particles;
                // reactivating it triggers OnEnable, which marks the binding dirty.
                gameObject.SetActive(_onScreen);
            }
        }
    }

    public bool SortingEnabled
    {
        get
        {
            // A binding that is off screen never counts as sorting.
            return _onScreen && _sortingEnabled;
        }
        set
        {
            _sortingEnabled = value;
        }
    }

    public GameEntity Entity
    {
        get { return _entity; }
        set
        {
            if (_entity != null)
            {
                // A binding serves exactly one entity.
                throw new InvalidOperationException("VisualGameEntityBinding is not reusable");
            }

            _entity = value;

            BindEntity();
        }
    }

    public void OnEnable()
    {
        Dirty = true;
        // The static field is read directly, so this runs only once some binding has resolved the
        // renderer.
        if (_objectsRenderer != null && SortingEnabled)
        {
            // force check for entities that are in the wrong z-sorted part of the tree
            _objectsRenderer.SetVisualPartsDirty();
        }
    }

    public void OnDisable()
    {
        if (_particleSystem != null)
        {
            _particleSystem.Stop();
        }
    }

    public void OnDestroy()
    {
        var msgBus = ServiceLocator.Instance.GetService<IMessageBus>();

        msgBus.Unsubscribe<EntityStateChangedMessage>(_messageToken);
    }

    private void BindEntity()
    {
        // The modules are captured once here, so modules added to the entity later are not
        // consulted.
        _visualStateModules = Entity.GetModules<IVisualStateProvider>().ToArray();

        // Inactive children are skipped, so only renderers that are active at binding time are
        // collected.
        _renderers = gameObject.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
        var animators = new List<SetAnimator>();
        foreach (var renderer in _renderers)
        {
            if (renderer != null)
            {
                var animator = renderer.gameObject.GetComponent<SetAnimator>();
                animators.Add(animator);
            }
        }
        _animators = animators.ToArray();

        if (_entity.HasModule<GameEntityWobbleModule>())
        {
            _entity.GetModule<GameEntityWobbleModule> ().GameObject = gameObject;
        }
    }

    public void RenewVisualParts()
    {
        // GetComponentsInChildren also returns this object's own IVisualPart, so that one is
        // removed first.
        _VisualParts = gameObject.GetComponentsInChildren<IVisualPart>().Except(Enumerable.Repeat<IVisualPart>(this, 1)).ToArray();
        if (_VisualParts.Length == 0)
        {
            _VisualParts = Enumerable.Repeat<IVisualPart>(this, 1).ToArray();
        }
        // Uses the lazy ObjectsRenderer lookup, which also fills the shared field.
        ObjectsRenderer.SetVisualPartsDirty();
    }

    public void SetNamedFlag(string flagName)
    {
        if (!_namedFlags.Contains(flagName))
        {
            _namedFlags.Add(flagName);
        }
    }

    public void UnsetNamedFlag(string flagName)
    {
        _namedFlags.Remove(flagName);
    }

    public bool HasStateFlag(string stateFlag)
    {
        // Named flags are checked first, then each visual state module; any single match is
        // enough.
        if (_namedFlags.Contains(stateFlag))
        {
            return true;
        }

        foreach (IVisualStateProvider provider in _visualStateModules)
        {
            if (provider.HasVisualState(stateFlag))
            {
                return true;
            }
        }

        return false;
    }

    public void Awake()
    {
        _bounds = new Rectangle2D(0, 0, 1, 1);
        var msgBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageToken = msgBus.Subscribe<EntityStateChangedMessage>(OnEntityStateChanged);
    }

    public void Start()
    {
        RenewVisualParts();
        ConditionallyRenewPosition();

        // Moved entities are drawn at 65% opacity with their particles playing; all other entities
        // are drawn fully opaque with particles stopped.
        if (Entity.CurrentState == GameEntityState.Moved)
        {
            SetRenderersAlphaValue(0.65f);
            _particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
            if (_particleSystem != null)
            {
                _particleSystem.Play();
            }
        }
        else
        {
            SetRenderersAlphaValue(1.0f);

            _particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
            if (_particleSystem != null)
            {
                _particleSystem.Stop();
            }
        }
    }

    private void OnEntityStateChanged(EntityStateChangedMessage msg)
    {
        // Messages arrive for every entity, so messages about other entities are ignored.
        if (msg.Entity != this.Entity)
        {
            return;
        }

        if (Entity.CurrentState != GameEntityState.Moved)
        {
            SetRenderersAlphaValue(1.0f);

            _particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
            if (_particleSystem != null)
            {
                _particleSystem.Stop();
            }
        }
        else
        {
            SetRenderersAlphaValue(0.65f);

            _particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
            if (_particleSystem != null)
            {
                _particleSystem.Play();
            }
        }
    }

    public void SetRenderersAlphaValue(float alpha)
    {
        foreach (var renderer in _renderers)
        {
            if (renderer != null)
            {
                // Keeps each renderer's RGB values and replaces only the alpha.
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, alpha);
            }
        }
    }

    private void ConditionallyRenewPosition()
    {
        if (_entity == null || _entity.Spatial == null)
        {
            return;
        }

        // Single.Epsilon is the smallest positive float, so any change at all moves the object.
        if (Math.Abs(_lastX - _entity.Spatial.X) >= Single.Epsilon
           || Math.Abs(_lastY - _entity.Spatial.Y) >= Single.Epsilon)
        {

            _lastX = _entity.Spatial.X;
            _lastY = _entity.Spatial.Y;

            // Grid X maps to world x and grid Y maps to negative world z, so (4, 2) is placed at
            // (4, 0, -2).
            transform.localPosition = new Vector3(_lastX, 0, -_lastY);
            // After a move, every part's sort value goes back to -1.
            ResetSortValue();

            if (ObjectsRenderer == null)
            {
                return;
            }
            if (SortingEnabled)
            {
                ObjectsRenderer.SetOrderDirty();
            }
        }
    }

    private void ResetSortValue()
    {
        foreach (var VisualPart in _VisualParts)
        {
            if (VisualPart != null)
            {
                VisualPart.SortValue = -1;
            }
        }
    }

    public void Update()
    {
        ConditionallyRenewPosition();
    }

    public IList<IVisualPart> Parts
    {
        get { return _VisualParts; }
    }

    public Rectangle2D Bounds
    {
        get
        {
            if (UseSpatialForBounds)
            {
                // The 1×1 cell rectangle created in Awake is moved to the entity's cell at most
                // once per frame.
                if (_lastBoundsUpdate != Time.frameCount && _entity.Spatial != null)
                {
                    _bounds.X = _entity.Spatial.Cell.X;
                    _bounds.Y = _entity.Spatial.Cell.Y;
                    _lastBoundsUpdate = Time.frameCount;
                }

                return _bounds;
            }
            else
            {
                // Otherwise the bounds of the occupied cells are used, or an empty rectangle when
                // there is no spatial.
                return _entity.Spatial != null ? _entity.Spatial.OccupiedCells.Bounds : new Rectangle2D(0, 0, 0, 0);
            }
        }
    }

    public void SetGlobalRenderOrder(int order)
    {
        var index = 0;
        // -1 means no renderer with a sprite has been found yet; with no renderers, the lowest
        // value is the order itself.
        LowestSortValue = _renderers.Count() == 0 ? order : -1;

        foreach (var VisualPart in _renderers)
        {
            if(VisualPart == null)
            {
                // A null renderer ends the loop, leaving the renderers after it unchanged.
                return;
            }

            VisualPart.sortingOrder = order + index;
            if (VisualPart.sprite != null)
            {
                if (LowestSortValue == -1)
                {
                    LowestSortValue = VisualPart.sortingOrder;
                }
                // Example: order 100 over three renderers, with sprites on the second and third,
                // gives orders 100 to 102, lowest 101 and highest 102. Without any sprite, lowest
                // stays -1 and highest keeps its earlier value.
                HighestSortValue = VisualPart.sortingOrder;
            }
            index++;
        }
    }
}
