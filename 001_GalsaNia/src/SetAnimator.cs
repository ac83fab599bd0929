/*
 * Drives one sprite renderer of a park object from a named animation set, and registers it with
 * the sprite raycaster for clicks. Start resolves the animation by name, the entity binding in the
 * parents and the animation setting. Each Update shows the sprite only while the binding's state
 * flags match, and advances the animation when allowed. A sprite change toggles raycaster
 * registration and the child particles and requests a bounds refresh, which LateUpdate performs so
 * that RaycasterBounds stays in step with the shown sprite. The first shown frame also builds a
 * box mesh for an attached MeshCollider.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Park;
using Logger = GalsaNia.Core.Utils.Logger;

[RequireComponent(typeof(SpriteRenderer))]
public class SetAnimator : MonoBehaviour, ISpriteRaycasterTarget
{
    // Local reference to the sprite renderer
    private SpriteRenderer _spriteRenderer;

    // Local reference to the single sprite animation object
    private IAnimationSetInstance _animation;

    private ISetAnimatorEntityBinding _entityBinding;

    public string[] RequiredStateFlags = new string[0];

    public string[] ForbiddenStateFlags = new string[0];

    public string OverrideSpriteName;

    public int OverwriteSorting = -1;

    private static Sprite[] EditorSprites = new Sprite[0];

    private bool _shouldAnimate;

    private ParticleSystem particles;

    /// <summary>
    /// Whether the one-time collider mesh step has already run.
    /// </summary>
    private bool isSet = false;

    public SpriteRaycasterTarget.Priority clickPriority;
    /// <summary>
    /// World-space box returned to the raycaster. It is refreshed in Init when the prefab has a
    /// sprite, and in LateUpdate after a sprite change.
    /// </summary>
    private Bounds _cachedBounds;
    public SpriteRaycasterTarget.Priority ClickPriority { get { return clickPriority; } }

    public SpriteRenderer SpriteRenderer
    {
        get
        {
            return _spriteRenderer;
        }
    }

    public GameObject GameObject
    {
        get
        {
            return this.gameObject;
        }
    }

    private void OnDestroy()
    {
        SpriteRaycaster.Instance.RemoveRaycastTarget(this);
    }

    /// <summary>
    /// Set by sprite changes and by visual parts when they are marked dirty, and cleared once
    /// LateUpdate has refreshed the bounds.
    /// </summary>
    public bool ForceBoundsUpdate { get; set; }
    public Bounds RaycasterBounds
    {
        get
        {
            return _cachedBounds;
        }
    }

    public bool SpriteHit(Ray ray)
    {
        return ReadableTextureProvider.IntersectsSprite(ray, SpriteRenderer, this.transform);
    }

    #region IObjectInRenderer implementation

    public string ForceAnimation
    {
        get
        {
            return _animation.ForceAnimation;
        }
        set
        {
            _animation.ForceAnimation = value;
        }
    }

    public bool AnimationFinished
    {
        get
        {
            return _animation.AnimationFinished;
        }
    }

    public bool LoopAnimation
    {
        set
        {
            _animation.LoopAnimation = value;
        }
    }

    private string GetFinalSpriteName()
    {
        // Without an override, object "idle" under root "cow" resolves to "idle.cow".
        return string.IsNullOrEmpty(OverrideSpriteName) ? string.Format("{0}.{1}", gameObject.name, GetComponentInParent<VisualObjectRootComponent>().gameObject.name) : OverrideSpriteName;
    }

    public void Start()
    {
        Init();
    }

    protected virtual void Init()
    {
        particles = GetComponentInChildren<ParticleSystem>(true);
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();

        _animation = ServiceLocator.Instance.GetService<AnimationRepository>().GetSetInstance(GetFinalSpriteName());

        _entityBinding = gameObject.GetComponentInParent<ISetAnimatorEntityBinding>();

        // The object's position among its siblings becomes its initial draw order.
        _spriteRenderer.sortingOrder = transform.GetSiblingIndex();

        if(SpriteRenderer.sprite != null){
            Logger.Log("Object may have a Sprite set in his Prefab:" + _spriteRenderer.sprite.name + "was set!" + GetFinalSpriteName() + "Will be used in first frame.", LogLevel.Info);
            RefreshBounds();
        }

        var settings = ServiceLocator.Instance.GetService<ISettingsManager>().Settings;

        // disable animations of buildings and animals if animations are turned off
        if (settings.AnimationsDisabled)
        {
            // Only buildings and animals freeze when animations are off; other entities keep
            // animating.
            if (_entityBinding.Entity.HasModule<BuildingDataProvider>() || _entityBinding.Entity.HasModule<AnimalDataProvider>())
            {
                _shouldAnimate = false;
            }
            else
            {
                _shouldAnimate = true;
            }
        }
        else
        {
            _shouldAnimate = true;
        }
    }

    public void LateUpdate()
    {
        if (ForceBoundsUpdate)
        {
            RefreshBounds();
            ForceBoundsUpdate = false;
        }
    }

    public void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
        CheckSprite();
    }

    public virtual void CheckSprite()
    {
        // A forced animation that has finished keeps showing its last sprite.
        if (_animation == null || (ForceAnimation != null && _animation.AnimationFinished))
        {
            return;
        }

        // check current visual state
        if (!IsStateGiven())
        {
            // Clearing the sprite also unregisters the raycast target and hides the particles.
            SetSprite(null);
            return;
        }

        // advance animation only if it should animate
        if (_shouldAnimate)
        {
            _animation.Advance(Time.deltaTime);
        }

        // set sprite
        SetSprite(_animation.Sprite);
        // Runs once, on the first frame that reaches this point. The collider box is taken from
        // the sprite bounds of that frame and is not rebuilt later.
        if(_spriteRenderer!=null && !isSet)
        {
            var collider = this.GetComponent<MeshCollider>();
            if(collider)
            {
                var bound = _spriteRenderer.bounds;
                var mesh = new Mesh();
                mesh.bounds = bound;
                var min = bound.min;
                var max = bound.max;
                var vertices = new Vector3[8];
                for (int i = 0; i < 8; i++)
                {
                    // Bits 0, 1 and 2 of i choose max over min for x, y and z, so all eight
                    // corners of the world-space box are visited and stored in local space.
                    vertices[i] = transform.InverseTransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                }
                mesh.vertices = vertices;
                // Twelve triangles, two per face, close the six faces of the box.
                mesh.triangles = new int[] { 0, 2, 3, 0, 3, 1, 5, 7, 6, 5, 6, 4, 4, 6, 2, 4, 2, 0, 1, 3, 7, 1, 7, 5, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3 };
                mesh.RecalculateBounds();
                collider.enabled = false;
                collider.sharedMesh = mesh;
                collider.enabled = true;
            }
            isSet = true;
        }

    }

    private bool IsStateGiven()
    {
        // In the editor, an object without a binding is always shown.
        if (Application.isEditor && _entityBinding == null)
        {
            return true;
        }

        // Every required flag must be present and no forbidden flag may be present; empty arrays
        // pass.
        foreach (var requiredFlag in RequiredStateFlags)
        {
            if (!_entityBinding.HasStateFlag(requiredFlag))
            {
                return false;
            }
        }

        foreach (var forbiddenFlag in ForbiddenStateFlags)
        {
            if (_entityBinding.HasStateFlag(forbiddenFlag))
            {
                return false;
            }
        }

        return true;
    }

    private void SetSprite(Sprite sprite)
    {
        // Only a real change triggers the raycaster and particle updates.
        if (_spriteRenderer != null && _spriteRenderer.sprite != sprite)
        {
            _spriteRenderer.sprite = sprite;
            if (sprite == null)
            {
                SpriteRaycaster.Instance.RemoveRaycastTarget(this);
                if (particles != null)
                {
                    particles.gameObject.SetActive(false);
                }
            }
            else
            {
                SpriteRaycaster.Instance.AddRaycastTarget(this);
                if (particles != null)
                {
                    particles.gameObject.SetActive(true);
                }
            }
            // The bounds are refreshed in the next LateUpdate.
            ForceBoundsUpdate = true;
        }
    }

    #endregion

    private void RefreshBounds()
    {
        if (_spriteRenderer.sprite != null)
        {
            // The x extent is local x scale times sprite width, the z extent is local y scale
            // times sprite height, and the y extent is local z scale times the parent's world
            // height.
            var size = new Vector3(gameObject.transform.localScale.x * SpriteRenderer.sprite.bounds.size.x, gameObject.transform.localScale.z * gameObject.transform.parent.position.y,
                gameObject.transform.localScale.y * SpriteRenderer.sprite.bounds.size.y);
            // The centre is the sprite's local centre moved into world space.
            _cachedBounds.center = transform.TransformPoint(SpriteRenderer.sprite.bounds.center);
            _cachedBounds.size = size;
        }
        else
        {
            _cachedBounds.center = Vector3.zero;
            _cachedBounds.size = Vector3.zero;
        }
    }
}
