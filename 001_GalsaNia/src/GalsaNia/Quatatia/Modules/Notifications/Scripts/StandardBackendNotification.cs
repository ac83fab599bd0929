/*
 * Standard view for backend notifications: fills title, text, an optional subtitle and an optional
 * icon with an overlay, and takes its close callback from the data.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;

using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class StandardBackendNotification : BackendNotification<BackendNotificationData>
    {
        public Text TextLabel;
        public Text TitleLabel;        
        public Text SubTitle;
        public Image Icon;
        public Image IconBackground;
        public Image IconOverlay;

        protected override void ProcessData(BackendNotificationData data)
        {
            // The base call records _backendData and Id, which Close uses to mark the notification
            // fetched.
            base.ProcessData(data);
            _backendData = data;
            // Close invokes this callback before the popup closes.
            _onClose = _backendData.OnClose;

            TitleLabel.text = _backendData.Title;
            TextLabel.text = _backendData.Content;

            // The subtitle appears only when it has text; otherwise it is hidden so text left from
            // a previous reuse does not show.
            if (SubTitle != null && !string.IsNullOrEmpty(_backendData.SubTitle))
            {
                SubTitle.text = _backendData.SubTitle;
                SubTitle.gameObject.SetActive(true);
            }
            else if(SubTitle != null)
            {
                SubTitle.gameObject.SetActive(false);
            }

            // These resets set a default state on each call: icon and overlay hidden, background
            // shown. The blocks below then re-enable what the data asks for.
            if (Icon != null)
            {
                Icon.gameObject.SetActive(false);
            }

            if (IconBackground != null)
            {
                IconBackground.gameObject.SetActive(true);
            }

            if (IconOverlay != null)
            {
                IconOverlay.gameObject.SetActive(false);
            }

            if (Icon != null && !string.IsNullOrEmpty(data.Icon))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = IconUtils.GetIcon(data.Icon);

                // The overlay is considered only when the main icon is shown.
                if (IconOverlay != null && !string.IsNullOrEmpty(_backendData.IconOverlay))
                {
                    IconOverlay.gameObject.SetActive(true);
                    IconOverlay.sprite = IconUtils.GetIcon(data.IconOverlay);
                }
            }
        }
    }
}
