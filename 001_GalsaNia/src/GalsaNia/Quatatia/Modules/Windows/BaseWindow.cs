/*
 * Base for UI windows that need a CanvasGroup and an Animator and can open and close either
 * animated or instantly. LateInit either enables the animator and requests the open transition, or
 * makes the window fully visible at once. Close chooses between an animated close and an instant
 * reset, based on AnimationsEnabled and the CloseType argument; only the instant path publishes
 * the Navigate close message. Transitions reach the animator as the integer parameter
 * "WindowTransition".
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Windows
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Animator))]
    public class BaseWindow : ViewModelBehavior
    {
        // used to link hidden parameters to animations
        // do not change order or inline values anywhere
        public enum WindowState
        { 
            Default,
            Overview,
            Production,
            Upgrade,
            Selection,
            Game
        }

        public enum CloseType
        {
            Unspecified,
            NeverAnimate,
            AlwaysAnimate
        }

        private enum WindowTransition
        {
            Reset,
            AnimatedOpen,
            AnimatedClose
        }

        private WindowTransition WindowTransitionValue
        {
            set
            {
                // Writes only while the animator is enabled, so callers must enable it first for a
                // transition to take effect.
                if (_animator.enabled)
                {
                    _animator.SetInteger("WindowTransition", (int)value);
                }
            }
        }
        
        private Animator _animator;
        /// <summary>
        /// Captured in LateInit and restored by InternalClose, so a reopened window starts from the
        /// same alpha.
        /// </summary>
        private float initAlpha;
        public bool AnimationsEnabled { get; set; }
        
        public override void OnAwake()
        {
            base.OnAwake();
            _animator = GetComponent<Animator>();
        }

        protected override void LateInit()
        {
            var group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                initAlpha = group.alpha;
            }

            if (AnimationsEnabled)
            {
                // Enabled before the transition is set, because the setter ignores a disabled
                // animator.
                if (_animator != null)
                {
                    _animator.enabled = true;
                }
                WindowTransitionValue = WindowTransition.AnimatedOpen;
            }
            else
            {
                InternalOpen();
            }

            base.LateInit();
        }

        protected override void DeInit()
        {
            // Reset on DeInit so the next open starts from the Reset transition.
            WindowTransitionValue = WindowTransition.Reset;
            base.DeInit();
        }

        protected virtual void WindowActionInit()
        {
        }

        public virtual void SpecialInit()
        {
            
        }
        
        private void InternalClose()
        {
            var group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = initAlpha;
            }

            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Disables the animator so it cannot override the alpha and scale set here.
        /// </summary>
        private void InternalOpen()
        {
            if (_animator != null)
            {
                _animator.enabled = false;
            }

            GetComponent<CanvasGroup>().alpha = 1.0f;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Deactivates the window instantly without publishing a Navigate message.
        /// </summary>
        public void ImmidiateClose()
        {
            gameObject.SetActive(false);
            if (_animator != null)
            {
                _animator.enabled = false;
            }

            InternalClose();
        }

        public virtual void Close(CloseType closeType = CloseType.Unspecified)
        {
            UnityEngine.Debug.Log("CLOSE");
            // AlwaysAnimate forces the animated close even when animations are off; NeverAnimate
            // forces the instant close.
            if ((AnimationsEnabled && closeType != CloseType.NeverAnimate) ||
                closeType == CloseType.AlwaysAnimate)
            {
                if (!_animator.enabled)
                {
                    _animator.enabled = true;
                }

                WindowTransitionValue = WindowTransition.AnimatedClose;
            }
            else
            {
                _animator.enabled = false;
                InternalClose();
                _bus.Publish(new Navigate(this, GetType(), NavigateAction.Close, WindowMode.FullyModal, null, true));
            }
        }
    }
}
