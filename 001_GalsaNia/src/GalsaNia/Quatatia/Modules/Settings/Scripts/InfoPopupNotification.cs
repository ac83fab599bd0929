/*
 * Notification popup that shows a title from its data and three localized link labels. Each click
 * handler opens its fixed web address through Application.OpenURL.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class InfoPopupNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public Text AGBLabel;
        public Text PrivacyLabel;
        public Text ImprintLabel;

        /// <summary>
        /// Only the title comes from the notification data. The three labels always use the same
        /// localization keys.
        /// </summary>
        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            AGBLabel.text = Loca.Get("page/link/terms");
            ImprintLabel.text = Loca.Get("page/link/imprint");
            PrivacyLabel.text = Loca.Get("page/link/privacy");
        }

        public void OnAGBClick()
        {
            Application.OpenURL("https://de.gamepublisher.example/terms");
        }

        public void OnImprintClick()
        {
            Application.OpenURL("https://de.gamepublisher.example/imprint");
        }

        public void OnPrivacyClick()
        {
            Application.OpenURL("https://de.gamepublisher.example/mprivacy");
        }
    }
}
