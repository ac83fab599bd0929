/*
 * Contract for a popup notification tied to a PopupManager: it holds INotificationData, takes
 * buttons, and can be opened, minimized or closed.
 */
using System.Collections.Generic;


namespace GalsaNia.Quatatia.Modules.Notifications {
public interface INotification {
    PopupManager Manager { get; set; }

    void SetData(INotificationData data);

    INotificationData GetData();

    void Close();

    void Open();

    void Minimize();

    void AddButtons(IEnumerable<NotificationButton> buttons);
}
}
