/*
 * Animates a card's creature on a UI sprite renderer. Assigning Card runs Refresh, which picks the
 * animation set by card name and positions and scales the RectTransform from the card's object
 * definition. Each Update then advances the animation and shows its current sprite. Unlike
 * SetAnimator, it ignores state flags and the animation setting.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SetAnimatorUI : MonoBehaviour
{
    // Local reference to the sprite renderer
    private SpriteRenderer _spriteRenderer;

    // Local reference to the single sprite animation object
    private IAnimationSetInstance _animation;

    private AnimationRepository _animationRepository;

    public bool ShowBaby;

    private ICard _card;

    public ICard Card
    {
        get
        {
            return _card;
        }
        set
        {
            _card = value;
            Refresh();
        }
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
        // With no card, the repository is asked for an empty name.
        if(_card == null) 
        {
            return string.Empty;
        }

        // Babies use "baby.<name>". Adult pigs, chickens and cows use "female.<name>", for example
        // "female.cow", and every other card uses "male.<name>".
        if (ShowBaby)
        {
            return string.Format("{0}.{1}", "baby", _card.name);
        }
        else
        {
            if(_card.name == "pig" || _card.name == "chicken" || _card.name == "cow")
            {
                return string.Format("{0}.{1}", "female", _card.name);
            }
            else
            {
                return string.Format("{0}.{1}", "male", _card.name);
            }
         }
    }

    public void Start()
    {
        Init();
    }

    protected virtual void Init()
    {
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        _animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
    }

    public void Refresh()
    {
        // Card may be set before Start, so the repository is also fetched here.
        if (_animationRepository == null)
        {
            _animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
        }

        _animation = _animationRepository.GetSetInstance(GetFinalSpriteName());

        if (_card != null)
        {
            GameObjectDefinition def = ServiceLocator.Instance.GetService<IFactoryManager>().GetGameObjectDefinition(_card.name, _card.type);
            RectTransform trans = transform as RectTransform;
            if (ShowBaby)
            {
                trans.anchoredPosition = def.offsetBaby;
                // A baby scale of exactly 1.0 counts as unset and becomes a uniform 140.
                trans.localScale = def.scaleBaby != 1.0f ? new Vector3(def.scaleBaby, def.scaleBaby, def.scaleBaby) : new Vector3(140, 140, 140);
            }
            else
            {
                trans.anchoredPosition = def.offset;
                // Adults use the definition's scale as it is, applied evenly to all three axes.
                trans.localScale = new Vector3(def.scale, def.scale, def.scale);
            }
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
        // Returns until a card has been set, and holds the last frame of a finished forced
        // animation.
        if (_animation == null || (ForceAnimation != null && _animation.AnimationFinished))
        {
            return;
        }

        // advance animation
        _animation.Advance(Time.deltaTime);

        // set sprite
        SetSprite(_animation.Sprite);
    }

    private void SetSprite(Sprite sprite)
    {
        // The renderer is null until Start, so sprite updates before then are skipped.
        if (_spriteRenderer != null && _spriteRenderer.sprite != sprite)
        {
            _spriteRenderer.sprite = sprite;
        }
    }

    #endregion
}
