/*
 * Shows the pin chosen by an entity's IPinProvider above that entity. Each frame Update reads
 * PinToShow and keeps the sorting order in step with the entity's cell. When the wanted pin
 * differs, it returns the old instance to VisualPinRepository and fetches a new one. Icon sprites
 * come from Resources, then the animation repository, then a CDN download; base sprites come from
 * Resources, then the CDN. Downloads finish later and go through PinCallback or PinBaseCallback.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Pins;
using UnityEngine;
using UnityEngine.UI;

public class VisualEntityPinComponent : MonoBehaviour
{
    private VisualGameEntityBinding _entityBinding;
    private IPinProvider _pinProvider;
    private VisualPinComponent _pinShowing;
    private VisualPinRepository _repository;
    private int _myIndex;
    private static AnimationRepository animationRepository;

    /// <summary>
    /// Shared counter: each Awake adds 5 and keeps the result as its own index, and each OnDestroy
    /// takes 5 off, so three live components get 5, 10 and 15.
    /// </summary>
    private static int _pinIndex = 0;

    public void Awake()
    {
        _pinIndex += 5;
        _myIndex = _pinIndex;

        if (animationRepository == null)
        {
            animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
        }

        // Without a binding in the parents or a pin provider on the entity, the component removes
        // itself; _pinProvider then stays null and Update does nothing.
        _entityBinding = GetComponentInParent<VisualGameEntityBinding>();
        if (_entityBinding == null)
        {
            Destroy(this);
            return;
        }

        _pinProvider = _entityBinding.Entity.GetModule<IPinProvider>();
        if (_pinProvider == null)
        {
            Destroy(this);
            return;
        }

        _repository = VisualPinRepository.Instance;
    }

    public void OnDestroy()
    {
        _myIndex = 0;
        _pinIndex -= 5;
    }

    public void OnPointerClick()
    {
        // Needs a pin to be showing, since it reads the current pin's type.
        _pinProvider.PinClicked(_pinShowing.Config.PinType);
    }

    private int CalcPinOrder()
    {
        // Cells further along X+Y draw on top: cell (3, 4) with index 10 gives 7 × 100 + 10 = 710.
        return (_pinProvider.Entity.Spatial.Cell.X + _pinProvider.Entity.Spatial.Cell.Y)*100 + _myIndex;
    }
    
    public void Update()
    {
        if (_pinProvider == null)
        {
            return;
        }

        var pinConfig = _pinProvider.PinToShow;

        if (_pinShowing != null)
        {
            // Recomputed every frame so a moved entity re-sorts; only the base order is compared,
            // and the icon always sits one above it.
            var newOrder = CalcPinOrder();
            if (newOrder != _pinShowing.PinBase.sortingOrder)
            {
                _pinShowing.PinIcon.sortingOrder = newOrder + 1;
                _pinShowing.PinBase.sortingOrder = newOrder;
            }
        }

        // Nothing to do when no pin is wanted and none is showing, or when type, icon path and
        // base path all match. A change only in Color or PrefabId keeps the current instance.
        if (_pinShowing == null && pinConfig == null
            || _pinShowing != null && pinConfig != null && _pinShowing.Config.PinType == pinConfig.PinType
                && _pinShowing.Config.IconPath == pinConfig.IconPath
                && _pinShowing.Config.PinBase == pinConfig.PinBase)
        {
            return;
        }

        if (_pinShowing != null)
        {
            _repository.Return(_pinShowing);
            _pinShowing = null;
        }

        if (pinConfig != null)
        {
            _pinShowing = _repository.GetInstance(pinConfig.PinType, pinConfig.PrefabId);
            // A failed instance leaves _pinShowing null, so the next frame tries again.
            if (_pinShowing == null)
            {
                return;
            }

            // Config is set before any download starts, because the download guards compare
            // against it.
            _pinShowing.Config = pinConfig;

            var sortingOrder = CalcPinOrder();
            _pinShowing.PinBase.sortingOrder = sortingOrder;
            _pinShowing.PinIcon.sortingOrder = sortingOrder + 1;

            if (pinConfig.IconPath != null)
            {
                var sprite = Resources.Load<Sprite>(string.Format("Sprites/Icons/" + pinConfig.IconPath));
                if (sprite == null)
                {
                    var item = animationRepository.GetImage(pinConfig.IconPath);
                    sprite = item.Sprite;

                    if (sprite == null)
                    {
                        var imageLoader = ServiceLocator.Instance.GetService<ImageLoader>();
                        // The lowercased path forms the file name: IconPath Wheat becomes
                        // images/wheat.png under Bootstrap.CDNUrl.
                        string url = Bootstrap.CDNUrl + "images/" + pinConfig.IconPath.ToLower() + ".png";
                        // The download finishes later, and the icon is applied only if the same pin
                        // and config are still showing at that time.
                        var iconPin = _pinShowing;
                        imageLoader.LoadImage(url, texture =>
                        {
                            if (_pinShowing != null && _pinShowing == iconPin && iconPin.Config == pinConfig)
                            {
                                PinCallback(texture);
                            }
                        });
                    }
                    else
                    {
                        _pinShowing.PinIcon.sprite = sprite;
                    }
                }
                else
                {
                    _pinShowing.PinIcon.sprite = sprite;
                }
            }

            if (pinConfig.PinBase != null)
            {
                var sprite = Resources.Load<Sprite>(string.Format("Sprites/Icons/" + pinConfig.PinBase));
                if (sprite == null)
                {
                    var imageLoader = ServiceLocator.Instance.GetService<ImageLoader>();
                    string url = Bootstrap.CDNUrl + "images/" + pinConfig.PinBase.ToLower() + ".png";
                    var basePin = _pinShowing;
                    imageLoader.LoadImage(url, texture =>
                    {
                        if (_pinShowing != null && _pinShowing == basePin && basePin.Config == pinConfig)
                        {
                            PinBaseCallback(texture);
                        }
                    });
                }
                else
                {
                    _pinShowing.PinBase.sprite = sprite;
                }
            }
            // Color is set whichever way the sprites arrive; the pin is then parented here with
            // its local position values kept.
            _pinShowing.PinBase.color = pinConfig.Color;
            _pinShowing.transform.SetParent(transform, false);
        }
    }

    private void PinBaseCallback(Texture2D texture2D)
    {
        Rect rec = new Rect(0, 0, texture2D.width, texture2D.height);
        // The whole texture becomes the sprite, with the pivot in the center and 100 pixels per
        // unit.
        _pinShowing.PinBase.sprite = Sprite.Create(texture2D, rec, new Vector2(0.5f, 0.5f), 100);
    }

    private void PinCallback(Texture2D texture2D)
    {
        Rect rec = new Rect(0, 0, texture2D.width, texture2D.height);
        _pinShowing.PinIcon.sprite = Sprite.Create(texture2D, rec, new Vector2(0.5f, 0.5f), 100);
    }
}
