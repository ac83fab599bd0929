/*
 * Places a tutorial pointer on a TutorialButton and keeps it visible only while it applies.
 * PointTo parents the pointer to the button, positions it from the config's PointerConfig,
 * optionally moves it into the button's pointer container, and starts or resets the two
 * animations. Update then runs every frame and shows Container only when the config's sub id
 * matches the button's and the button is active in the hierarchy.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialPointer : MonoBehaviour
    {
        public Image Sprite;
        public Animation Animation;
        public Animation PathAnimation;
        public GameObject Container;

        private GameObject _targetGO;
        /// <summary>
        /// Set by PointTo; both Update and UpdatePosition read it.
        /// </summary>
        private TutorialActiveButton _currentConfig;

        public TutorialButton TargetButton { get; private set; }

        public void PointTo(TutorialButton button, TutorialActiveButton config)
        {
            TargetButton = button;
            _targetGO = button.gameObject;
            _currentConfig = config;
            
            // Parenting without keeping world position, then copying the position and layer, puts
            // the pointer at the button and on its render layer before the anchors are applied.
            transform.SetParent(_targetGO.transform, false);
            transform.position = _targetGO.transform.position;
            gameObject.layer = _targetGO.layer;
            
            // Anchors are applied while the button is the parent, so they are relative to the
            // button's rect; the reparent below passes true to keep that world placement.
            UpdatePosition();

            if (button.PointerContainer != null)
            {
                transform.SetParent(button.PointerContainer.transform, true);
            }

            // Reset after the reparent, because keeping world position can change the local scale.
            transform.localScale = Vector3.one;

            if (Animation != null && config.Animate)
            {
                Animation.Play();
            }
            else if (Animation != null && !config.Animate)
            {
                // Rewinding before stopping leaves the animated properties at their first frame
                // instead of wherever playback stopped.
                Animation.Rewind();
                Animation.Stop();
            }

            if (PathAnimation != null && config.PathAnimate)
            {
                PathAnimation.Play();
            }
            else if (PathAnimation != null && !config.PathAnimate)
            {
                PathAnimation.Rewind();
                PathAnimation.Stop();
            }
        }

        private void Update()
        {
            if (TargetButton != null)
            {
                // A button without a SubId counts as having the empty sub id.
                string subId = TargetButton.SubId != null ? (string)TargetButton.SubId.Get() : string.Empty;

                // An empty config sub id shows the pointer for any button sub id; a config sub id
                // of "a" on a button whose sub id is "b" hides it.
                if (_currentConfig.SubId == string.Empty || _currentConfig.SubId.Equals(subId))
                {
                    Container.SetActive(true);
                }
                else
                {
                    Container.SetActive(false);
                }

                // This combines the sub id result above with the target's hierarchy
                // visibility to decide what is shown.
                Container.SetActive(Container.activeSelf && _targetGO.activeInHierarchy);
            }
        }

        private void UpdatePosition()
        {
            if (_targetGO == null || _currentConfig == null)
            {
                return;
            }

            PointerConfig config = _currentConfig.Pointer;

            // The pointer must sit on a RectTransform: the as-cast gives null otherwise, and the
            // assignments below would throw.
            RectTransform rt = transform as RectTransform;

            rt.anchorMin = config.AnchorMin;
            rt.anchorMax = config.AnchorMax;
            rt.anchoredPosition = config.Offset;

            // Rotation is in degrees about Z, the axis facing the screen in UI space; a value of
            // 90 gives a quarter turn.
            Quaternion q = Quaternion.AngleAxis(config.Rotation, Vector3.forward);
            rt.localRotation = q;
        }
    }
}
