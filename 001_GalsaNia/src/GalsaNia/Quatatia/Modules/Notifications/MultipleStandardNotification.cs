/*
 * Defines a popup button and the config that pairs a popup type with its buttons and data.
 * Register binds a NotificationButton to a Unity Button. It sets whether the button is
 * interactable, shows either a price display or a text label, and adds a click listener that
 * Deregister can remove. On click the button calls its handler with its Notification, closes that
 * notification unless destroySelf is false, and plays its sound. Notification must be set before
 * the first click, because both the handler and Close use it.
 */
using System;


namespace GalsaNia.Quatatia.Modules.Notifications
{
    public delegate void NotificationDelegate(INotification notification);

    public class NotificationButton
    {
        /// <summary>
        /// The popup this button belongs to. It is passed to the handler and closed on click.
        /// </summary>
        public INotification Notification;

        private NotificationDelegate _onClick;
        protected UnityEngine.UI.Button _button;

        private string _label;
        private bool _active;
        private Payment.IPrice _price;
        private bool _clicked;
        private bool _destroySelf;

        private string _sound;
        private GalsaNia.Quatatia.Modules.Sound.ISoundManager _soundManager;
        /// <summary>
        /// Kept so Deregister can remove the exact listener that Register added.
        /// </summary>
        private UnityEngine.Events.UnityAction _clickAction;

        public NotificationButton(string label, NotificationDelegate handler = null, bool active = true, Payment.IPrice price = null, string sound = "", bool destroySelf = true)
        {
            _destroySelf = destroySelf;
            this._onClick = handler;
            this._label = label;
            this._active = active;
            _price = price;
            _clicked = false;

            _sound = sound;
            // Looked up here, and looked up again on click if this lookup returned null.
            _soundManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Sound.ISoundManager>();
        }

        /// <summary>
        /// _clicked makes extra clicks do nothing; the callback and Close run at most once per
        /// button. A button made with destroySelf false leaves its popup open.
        /// </summary>
        public void OnUIButtonClicked(UnityEngine.GameObject go)
        {
            if (!_clicked)
            {
                OnClickHandler();
                if (_destroySelf)
                {
                    Notification.Close();
                }
                _clicked = true;

                // The default sound is the empty string, which plays nothing.
                if (_sound != string.Empty)
                {
                    if (_soundManager == null)
                    {
                        _soundManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Sound.ISoundManager>();
                    }

                    _soundManager.PlaySound(_sound);
                }
            }
        }

        /// <summary>
        /// Virtual so subclasses can replace what a click does. By default it passes Notification
        /// to the handler, if one was given.
        /// </summary>
        protected virtual void OnClickHandler()
        {
            if (_onClick != null)
            {
                _onClick(Notification);
            }
        }

        public virtual void Register(UnityEngine.UI.Button button)
        {
            _button = button;
            _button.interactable = _active;

            // The lambda is stored in a field so the same delegate instance can be removed later.
            _clickAction = () => { OnUIButtonClicked(_button.gameObject); };
            button.onClick.AddListener(_clickAction);

            // A price takes the place of the label. With a price, the PriceDisplayConfig among the
            // button's children is shown and the label text is left untouched. Without one, the
            // first child Text gets the label and any price display is hidden.
            Scripts.PriceDisplayConfig price = _button.gameObject.GetComponentInChildren<Scripts.PriceDisplayConfig>();
            if (_price != null)
            {
                if (price != null)
                {
                    price.SetActive(true);
                    price.Price = _price;
                }
            }
            else
            {
                UnityEngine.UI.Text buttonLabel = _button.gameObject.GetComponentInChildren<UnityEngine.UI.Text>();
                if (buttonLabel != null)
                {
                    buttonLabel.text = _label;
                }
                if (price != null)
                {
                    price.SetActive(false);
                }
            }
        }

        private void OnAnimationDone()
        {
            OnClickHandler();
            Notification.Close();
        }

        public void Deregister()
        {
            // The implicit bool of _button is false once the Unity object has been destroyed, so a
            // destroyed button is skipped.
            if (_button && _button.gameObject != null && _clickAction != null)
            {
                _button.onClick.RemoveListener(_clickAction);
            }
        }
    }

    /// <summary>
    /// Bundles the popup prefab type with its buttons and data. ShowPopupMessage unpacks it, and
    /// backend notification handlers return it.
    /// </summary>
    public class NotificationConfig
    {
        public System.Type Type;
        public System.Collections.Generic.IEnumerable<NotificationButton> Buttons;
        public INotificationData Data;

        public NotificationConfig(System.Type notificationPrefabType, System.Collections.Generic.IEnumerable<NotificationButton> buttons, INotificationData notificationData)
        {
            Type = notificationPrefabType;
            Buttons = buttons;
            Data = notificationData;
        }
    }
}
