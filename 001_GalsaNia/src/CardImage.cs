/*
 * Shows a card's image, or an image chosen by name, in a UI Icon fitted inside a Container.
 * CreateImage picks a SetAnimationFrame, preferring the card over the name. A frame whose sprite
 * has not loaded yet is subscribed to, and the icon updates when OnSpriteUpdate delivers a sprite.
 * _imageCreated tracks whether the current card has been drawn, so a card set while inactive is
 * drawn in OnEnable, and Awake defers drawing to the end of the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Services;
using System;

public class CardImage : MonoBehaviour
{
	public enum ContainerZeroMode
	{
		Overflow,
		Cut
	}

    public Image Icon;
    public RectTransform Container;

    public AspectRatioFitter AspectRatioFitter;
    public ContainerZeroMode ZeroContainerBehaviour;

    protected bool _imageCreated = false;

    private string _imageName = null;

    public bool IsPreview {
        get { return _isPreview; }
        set { _isPreview = value; }
    }

    protected SetAnimationFrame _loadingFrame = null;

    private bool _isPreview = false;

    private ICard card = null;
  

    /// <summary>
    /// Drawing needs an active component; otherwise _imageCreated is cleared so OnEnable draws the
    /// card when the object becomes active.
    /// </summary>
    public ICard Card {
        get { return card; }
        set {
            card = value;

            if( isActiveAndEnabled ) {                
                CreateImage();
                    
                _imageCreated = true;                               
            } else {
                _imageCreated = false;
            }
        }
    }

    /// <summary>
    /// just here for compilation reasons
    /// </summary>
    [Obsolete( "just here for compilation reasons" )]
    public float SpriteScaleX {
        get { return transform.localScale.x;}
        set {Vector3 s = transform.localScale;
                s.x= value;
                transform.localScale = s;
        }
    }

    /// <summary>
    /// just here for compilation reasons
    /// </summary>
    [Obsolete( "just here for compilation reasons" )]
    public float SpriteScaleY {
        get { return transform.localScale.y; }
        set {Vector3 s = transform.localScale;
                s.y= value;
                transform.localScale = s;
        }
    }

    /// <summary>
    /// Unlike Card, setting the name draws at once whatever the active state, and the name only
    /// shows when no card is set.
    /// </summary>
    public string ImageName {
        get { return _imageName; }
        set { 
            _imageName = value;
            CreateImage();
        }
    }

    public void Awake() {
        if( Card != null && _imageCreated == false ) {
            StartCoroutine( StartCreateImage() );
            _imageCreated = true;
        }
    }


    public void OnEnable() {
        if( Card != null && _imageCreated == false ) {
            CreateImage();
            _imageCreated = true;
        }
    }

    /// <summary>
    /// Drops a pending frame subscription so the frame no longer calls back into a destroyed
    /// component.
    /// </summary>
    public void OnDestroy() {
        if (_loadingFrame != null)
        {
            _loadingFrame.OnSpriteUpdate -= OnFrameSpriteUpdated;
            _loadingFrame = null;
        }
    }

    private IEnumerator StartCreateImage() {
        yield return new WaitForEndOfFrame();
        CreateImage();
    }

    protected virtual SetAnimationFrame GetCardImage()
    {
        return CardUtils.GetCardAnimationFrame(card, _isPreview);
    }

    /// <summary>
    /// A container with zero width or height either collapses the icon (Cut) or shows it at native
    /// size (Overflow). Otherwise the icon is scaled to fit when its native size exceeds the
    /// container in either axis, e.g. 200x100 in 150x150, and is centred at native size when it
    /// fits.
    /// </summary>
    protected void FitIcon() {

        //cut/overflow newly set image
        if( Container.rect.width == 0 || Container.rect.height == 0 ) {
            //in this case we always want to display the image, no matter if zero explodes container
            switch (ZeroContainerBehaviour)
            {
                case ContainerZeroMode.Cut:
                    this.Icon.rectTransform.sizeDelta = new Vector2(0, 0);
                    break;
                case ContainerZeroMode.Overflow:
                    this.Icon.SetNativeSize();
                    break;
            }
            return;
        }

        this.AspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.None;
        this.Icon.SetNativeSize();

        if( Icon.rectTransform.rect.width > Container.rect.width || ( Icon.rectTransform.rect.height > Container.rect.height ) ) {
            this.AspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            this.Icon.SetNativeSize();
        } else {
            this.AspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.None;
            this.Icon.SetNativeSize();

            this.Icon.rectTransform.anchorMax = new Vector2( 0.5F, 0.5F );
            this.Icon.rectTransform.anchorMin = new Vector2( 0.5F, 0.5F );
            this.Icon.rectTransform.pivot = new Vector2( 0.5F, 0.5F );
        }
    }

    protected virtual void CreateImage()
    {
        // The old sprite is cleared first so a frame that is still loading does not leave the
        // previous image in place.
        Icon.sprite = null;
        if (card != null)
        {
            FitAnimationFrameInIcon(GetCardImage());
        }
        else if (_imageName != null)
        {
            FitAnimationFrameInIcon(CardUtils.GetCardAnimationFrame(_imageName));
        }
    }

    /// <summary>
    /// A ready sprite is shown and any earlier pending frame is dropped. An unready frame replaces
    /// the pending one, so only the latest request can update the icon. Fitting happens only once a
    /// sprite is set.
    /// </summary>
    protected void FitAnimationFrameInIcon(SetAnimationFrame frame) {
        if( frame != null ) {
            if (frame.Sprite != null)
            {
                Icon.sprite = frame.Sprite;
                if (_loadingFrame != null)
                {
                    _loadingFrame.OnSpriteUpdate -= OnFrameSpriteUpdated;
                    _loadingFrame = null;
                }
            }
            else
            {
                if (_loadingFrame != null)
                {
                    _loadingFrame.OnSpriteUpdate -= OnFrameSpriteUpdated;
                }
                _loadingFrame = frame;
                _loadingFrame.OnSpriteUpdate += OnFrameSpriteUpdated;
            }
        }
        if (Icon.sprite != null) {
            FitIcon();
        }
    }

    protected void OnFrameSpriteUpdated(Sprite s)
    {
        Icon.sprite = s;
        // Null updates keep the subscription; the first non-null sprite ends it.
        if (s != null)
        {
            _loadingFrame.OnSpriteUpdate -= OnFrameSpriteUpdated;
            _loadingFrame = null;
        }
        if (Icon.sprite != null)
        {
            FitIcon();
        }
    }

    public void TestFitting()
    {
        FitIcon();
    }
}
