/*
 * Notification view for backend data: after the base processing, it keeps the data and copies its
 * title and content into the two labels, which both must be assigned.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    class DailyBoosterBackendNotification : BackendNotification<BackendNotificationData>
    {
        public Text TextLabel;
        public Text TitleLabel;

        protected BackendNotificationData _data;

        protected override void ProcessData(BackendNotificationData data)
        {
            base.ProcessData(data);

            this._data = data;

            this.TitleLabel.text = this._data.Title;

            this.TextLabel.text = this._data.Content;
        }

    }
}
