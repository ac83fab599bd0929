using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Error
{
    /// <summary>
    /// Settings for ErrorNotification. Title and content are shown only in debug builds, and
    /// OnClose becomes the popup's close callback. ErrorNotification does not read the remaining
    /// fields.
    /// </summary>
    public class ErrorNotificationData : INotificationData
    {
        public string Title {get; set;}
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public NotificationDelegate OnClose { get; set; }
        public bool Minimizeable { get; set; }
        public bool NoConnectionError { get; set; }
    }
}
