using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Items.Products;

/// <summary>
/// This class handles an Animation object. It takes an image and renders it in context of an Animation definition.
/// Because mostly only set of sprites is needed, this image handles this set.
/// </summary>
public class ProductImage : MonoBehaviour
{
    /// <summary>
    /// Frame whose sprite has not loaded yet; it stays subscribed until a non-null sprite arrives
    /// or the object is destroyed.
    /// </summary>
    protected SetAnimationFrame _loadingFrame;

    /// <summary>
    /// Gets the placeholder sprite.
    /// </summary>
    public Sprite PlaceholderIcon;

    /// <summary>
    /// Gets or sets the image to render the animation to.
    /// </summary>
    public Image Image;

    private IProductTemplate product;

    /// <summary>
    /// Gets or sets the id of the animation to render.
    /// </summary>
    public IProductTemplate Product
    {
        get { return this.product; }
        set { this.product = value; this.Refresh(); }
    }

    /// <summary>
    /// Unsubscribing here keeps a pending frame from calling back into a destroyed Image.
    /// </summary>
    public void OnDestroy()
    {
        if (this._loadingFrame != null)
        {
            this._loadingFrame.OnSpriteUpdate -= this.OnFrameSpriteUpdated;
            this._loadingFrame = null;
        }
    }

    /// <summary>
    /// Refreshes the sprite of the image. This will check for a specified animation id.
    /// </summary>
    private void Refresh()
    {
		// Returns null while the sprite is still loading, so the image stays empty until
		// OnFrameSpriteUpdated fills it.
		Image.sprite = this.GetProductImageSprite(this.product);
    }

    /// <summary>
    /// This will get the animation sprite for a specific id or will get null if the animation is not found or is a frame animation.
    /// </summary>
	/// <param name="product">The product whose sprite to return.</param>
    /// <returns>The sprite or null.</returns>
    protected virtual Sprite GetProductImageSprite(IProductTemplate product)
    {
        // Three cases: no frame gives null; a loaded frame gives its sprite and drops any pending
        // subscription; an unloaded frame becomes the single pending subscription.
        SetAnimationFrame productAnimationFrame = ProductUtils.GetProductAnimationFrame(product);
        Sprite productImageSprite = null;
        if (productAnimationFrame != null)
        {
            if (productAnimationFrame.Sprite != null)
            {
                productImageSprite = productAnimationFrame.Sprite;
                if (_loadingFrame != null)
                {
                    this._loadingFrame.OnSpriteUpdate -= this.OnFrameSpriteUpdated;
                    this._loadingFrame = null;
                }
            }
            else
            {
                // Drops the previous pending frame first, so a stale frame cannot overwrite the
                // sprite of a newer product.
                if (_loadingFrame != null)
                {
                    this._loadingFrame.OnSpriteUpdate -= this.OnFrameSpriteUpdated;
                }
                _loadingFrame = productAnimationFrame;
                _loadingFrame.OnSpriteUpdate += OnFrameSpriteUpdated;
            }
        }
        else if (_loadingFrame != null)
        {
            this._loadingFrame.OnSpriteUpdate -= this.OnFrameSpriteUpdated;
            this._loadingFrame = null;
        }
        return productImageSprite;
    }

    protected void OnFrameSpriteUpdated(Sprite s)
    {
        Image.sprite = s;
        // A null update keeps the subscription so a later load can still arrive; the subscription
        // is released only once a real sprite comes.
        if (s != null)
        {
            _loadingFrame.OnSpriteUpdate -= OnFrameSpriteUpdated;
            _loadingFrame = null;
        }
    }
}
