/*
 * Marks a UI element as a tutorial target. It publishes messages on the shared message bus when
 * the element is clicked, when its toggle turns on, or when it becomes enabled. Tutorial code can
 * lock, hide or re-enable it through Active. Awake gets the bus, hooks a Button or else a Toggle,
 * and attaches a shared animation loaded from Resources, which Animate then plays or resets.
 * Setting Active or enabling the object applies the lock state, skipping this object or any child
 * whose TutorialAlwaysActiveButton is active.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialButton : MonoBehaviour
    {
        // Fields
        public string Id;
        public PropertyReference SubId;
        /// <summary>
        /// Shared by every instance: the clip is loaded at most once, and _searchForAnimation stops
        /// repeated Resources lookups after a failed load.
        /// </summary>
        static AnimationClip _animationClip = null;
        static bool _searchForAnimation = true;
        /// <summary>
        /// Each assignment applies the state at once through UpdateActiveState; setting it to true
        /// changes nothing unless AllowEnable is set.
        /// </summary>
        public bool Active { get => _active;
            set
            {
                _active = value;
                UpdateActiveState();
            }
        }
        /// <summary>
        /// When true, an inactive button deactivates its GameObject instead of making its
        /// Selectables non-interactable.
        /// </summary>
        public bool WillHideGameObject;
        public bool AllowEnable;
        public GameObject PointerContainer;
        
        Animation _animation;
        IMessageBus _bus;
        bool _animate = false;
        bool _active = true;

        public bool Animate
        {
            get
            {
                return _animate;
            }
            set
            {
                _animate = value;
                this.UpdateAnimation();
            }
        }

        private void UpdateAnimation()
        {
            // If the resource was missing, or Animate is set before Awake has run, the request is
            // ignored here and reapplied from Awake.
            if(_animationClip == null || _animation == null)
            {
                return;
            }

           
            if (Animate)
            {
                // Prevents queuing the clip a second time while it is already running.
                if(_animation.IsPlaying(_animationClip.name))
                {
                    return;
                }

                _animation.enabled = true;
                _animation.PlayQueued(_animationClip.name);
            }
            else
            {
                // Sampling at time 0 restores the clip's first-frame pose so the element does not
                // freeze mid-animation after stopping.
                _animationClip.SampleAnimation(gameObject, 0f);
                _animation.Stop(_animationClip.name);
            }
            
        }

        void OnEnable()
        {
            UpdateActiveState();

            // UpdateActiveState may have just deactivated the object when WillHideGameObject is
            // set, in which case nothing is published.
            if (this.gameObject.activeSelf)
            {
                var toggle = this.GetComponent<Toggle>();
                // A toggle that is already on when enabled is reported as a click.
                if(toggle != null && toggle.isOn)
                {
                    OnToggleChanged(true);
                }
                _bus.Publish(new TutorialButtonActiveMessage(this, this));
                
            }
        }

        private void UpdateActiveState()
        {
            // An active TutorialAlwaysActiveButton on this object exempts it from both locking and
            // unlocking.
            if(this.gameObject.GetComponent<TutorialAlwaysActiveButton>() != null && gameObject.GetComponent<TutorialAlwaysActiveButton>().Active)
            {
                return;
            }
            if (!Active)
            {
                if (WillHideGameObject)
                {
                    if (this.gameObject.activeSelf)
                    {
                        this.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Passing true includes inactive children, so Selectables under hidden
                    // children are locked as well.
                    var selectableComponents = this.gameObject.GetComponentsInChildren<Selectable>(true);

                    foreach (var selectable in selectableComponents)
                    {
                        var alwaysActiveButton = selectable.gameObject.GetComponent<TutorialAlwaysActiveButton>();
                        if(alwaysActiveButton == null || !alwaysActiveButton.Active)
                        {
                            selectable.interactable = false;
                        }
                        
                    }
                }
            }
            else
            { 
                // Without AllowEnable, setting Active to true leaves a hidden or locked element as
                // it is.
                if(AllowEnable)
                {
                    if(this.gameObject.activeSelf == false)
                    {
                        this.gameObject.SetActive(true);
                    }

                    var selectableComponents = this.gameObject.GetComponentsInChildren<Selectable>(true);
                    foreach (var selectable in selectableComponents)
                    {
                        var alwaysActiveButton = selectable.gameObject.GetComponent<TutorialAlwaysActiveButton>();
                        if (alwaysActiveButton == null || !alwaysActiveButton.Active)
                        {
                            selectable.interactable = true;
                        }

                    }
                }
            }
        }

        void Awake()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            // A Button takes precedence, and a Toggle is hooked only when there is no Button.
            var button = this.gameObject.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(this.Clicked);
            }
            else
            {
                var toggle = this.gameObject.GetComponent<Toggle>();

                if(toggle != null)
                {
                    toggle.onValueChanged.AddListener(this.OnToggleChanged);
                }
            }
            // Adding Animation for TutorialButtons project wide
            AddAnimation();

            
            // Applies any Animate value that was set before the Animation component existed.
            UpdateAnimation();

        }

        void AddAnimation()
        {
            if(_animationClip == null)
            {
                if(!_searchForAnimation)
                {
                    return;
                }
                _animationClip = Resources.Load<AnimationClip>("Animations/TutorialButtonAnim");
                if(_animationClip == null)
                {
                    _searchForAnimation = false;
                    return;
                }
            }
            // Reuses an existing Animation component or adds one.
            _animation = gameObject.GetComponent<Animation>();
            if(_animation == null)
            {
                gameObject.AddComponent(typeof(Animation));
                _animation = gameObject.GetComponent<Animation>();
            }

            _animation.AddClip(_animationClip, _animationClip.name);
        }
        void Clicked()
        {
            
            _bus.Publish(new TutorialButtonClickedMessage(this, this));
        }

        /// <summary>
        /// Only a toggle turning on is reported; turning it off publishes nothing.
        /// </summary>
        void OnToggleChanged(bool selected)
        {
            if(selected)
            {
                _bus.Publish( new TutorialButtonClickedMessage(this, this));
            }
        }
    }
}
