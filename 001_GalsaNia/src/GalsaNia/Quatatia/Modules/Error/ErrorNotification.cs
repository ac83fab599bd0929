/*
 * Error popup that shows the caller's title and text only in debug builds. Release builds always
 * show the generic localized error. It keeps the data and takes over its close callback.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class ErrorNotification : AbstractNotification<ErrorNotificationData> {

        public Text Content;
        public Text Title;
        public bool NoConnectionError;

        protected override void ProcessData(ErrorNotificationData data) {
            _notificationData = data;
            // Outside debug builds the data's texts are ignored, so detailed messages never reach
            // players.
            if (!UnityEngine.Debug.isDebugBuild) {
                var loca = this._serviceLocator.GetService<ILocalization>();
                Title.text = loca.GetString("popup_error_generic_title");
                Content.text = loca.GetString("popup_error_generic_text");
            } else {
                Title.text = data.Title;
                Content.text = data.Content;
            }
            _onClose = data.OnClose;
        }
    }
}
