/*
 * A maintenance popup that shows the text of the error data and uses the data's OnClose as its
 * close callback.
 */
using GalsaNia.Quatatia.Modules.Error;
using UnityEngine.UI;


public class MaintenanceNotification : AbstractNotification<ErrorNotificationData>
{
    public Text TextLabel;

    protected override void ProcessData(ErrorNotificationData data)
    {
        _notificationData = data;
        TextLabel.text = data.Content;
        _onClose = data.OnClose;
    }
}
