/*
 * Contract for backend notifications: a BackendNotificationHandler is registered per integer type
 * and turns a VOBackendNotification into a NotificationConfig.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Notifications {
public delegate NotificationConfig BackendNotificationHandler(VOBackendNotification notification);

public interface IBackendNotificationManager
{
    void AddNotificationHandler(int type, BackendNotificationHandler handler);
    void RefreshNotifications();
    void SetNotificationFetched(int id);
    /// <summary>
    /// Each longer overload adds one argument, a parameter dictionary and then a
    /// NotificationFetchedHandler callback.
    /// </summary>
    void SetNotificationFetched(int id, Dictionary<string, object> param);
    void SetNotificationFetched(int id, Dictionary<string, object> param, NotificationFetchedHandler onFetched);
}
}
