/*
 * Bus message that asks PushNotificationManager to add, cancel or clear local notifications.
 * Cancel and Clear use the defaults All and zero delay, while Add carries a type and a delay in
 * seconds.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;

public class PushNotificationMessage : MessageBase
{
    public enum PushNotificationType
    {
        /// <summary>
        /// LoginReminder names must end with the day count, which the manager parses; each value
        /// plus one is its request code.
        /// </summary>
        LoginReminder1  = 0,
        LoginReminder2  = 1,
        LoginReminder3  = 2,
        LoginReminder5  = 3,
        LoginReminder7  = 4,
        LoginReminder10 = 5,
        LoginReminder14 = 6,
        LoginReminder60 = 7,
        Test = 8,
        All = 9,
    }
    
    public enum ActionType
    {
        Add,
        Cancel,
        Clear
    }
    

    public PushNotificationMessage(object sender, ActionType action, PushNotificationType notificationType = PushNotificationType.All, float deltaTime = 0)
        : base(sender)
    {
        NotificationType = notificationType;
        DeltaTime = deltaTime;
        Action = action;
    }

    public ActionType Action { get; private set; }
    public PushNotificationType NotificationType { get; private set; }
    public float DeltaTime { get; private set; }
}
