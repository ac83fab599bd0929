/*
 * Self-registering click target for SpriteRaycaster. It joins the raycaster's set on Awake, leaves
 * it on OnDestroy, and supplies the priority, world bounds and sprite pixel test that the
 * raycaster compares. SpriteRaycaster.Instance must already be set when Awake runs.
 */
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class SpriteRaycasterTarget : MonoBehaviour, ISpriteRaycasterTarget
{
    
    public Priority clickPriority;
    
    /// <summary>
    /// Raycast prefers larger values, so the order of these numbers sets which target takes a
    /// click.
    /// </summary>
    public enum Priority
    {
        Grounds = -300,
        Objects = -200,
        SmallObjects = -150,
        Pins = -100,
        Default = 0,
        Last = 1000000
    }

    GameObject ISpriteRaycasterTarget.GameObject
    {
        get { return gameObject; }
    }

    public Priority ClickPriority
    {
        get { return clickPriority; }
    }

    public SpriteRenderer SpriteRenderer { get; private set; }


    private GameObject GameObject
    {
        get { return gameObject; }
    }

    private void Awake()
    {
        SpriteRenderer = GetComponent<SpriteRenderer>();
        SpriteRaycaster.Instance.AddRaycastTarget(this);
    }

    private void OnDestroy()
    {
        SpriteRaycaster.Instance.RemoveRaycastTarget(this);
    }

    /// <summary>
    /// A box centered on the sprite's world-space center and sized by local scale times sprite
    /// size: scale (2,1) with sprite size (1.5,3) gives (3,3,0.2). With no sprite, it is a
    /// zero-size box at the origin.
    /// </summary>
    public Bounds RaycasterBounds
    {
        get
        {
            if (SpriteRenderer.sprite != null)
            {
                return new Bounds(transform.TransformPoint(SpriteRenderer.sprite.bounds.center), GetDimension(gameObject));
            }
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public bool SpriteHit(Ray ray)
    {
        return ReadableTextureProvider.IntersectsSprite(ray, SpriteRenderer, transform);
    }

    private Vector3 GetDimension(GameObject obj)
    {
        Vector3 colliderDimension;
        colliderDimension.x = obj.transform.localScale.x * SpriteRenderer.sprite.bounds.size.x;
        colliderDimension.y = obj.transform.localScale.y * SpriteRenderer.sprite.bounds.size.y;
        colliderDimension.z = 0.2f;

        return colliderDimension;
    }
}
