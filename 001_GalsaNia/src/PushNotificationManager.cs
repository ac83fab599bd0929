/*
 * Schedules local reminder notifications around app pauses through the notification module. Every
 * request travels as a PushNotificationMessage on the message bus and arrives in
 * OnPushNotificationMessage, which adds one notification or cancels or clears them. On start and
 * on each resume the service publishes Cancel then Clear. On each pause it publishes an Add for
 * every LoginReminder type. notificationModule is fetched before any subscription or publish,
 * because the handler needs it.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;

public class PushNotificationManager : InitializableService
{
    private Alvario.Modules.Notifications.INotificationModule notificationModule;
     
    public PushNotificationManager(IMessageBus messageBus)
        :base (messageBus)
    {}

    
    protected override void DeInitializeSelf()
    {
        
    }

    protected override void InitializeSelf()
    {
        notificationModule = Alvario.Modules.Core.ModuleManager.GetModule<Alvario.Modules.Notifications.INotificationModule>();
        AddSubscribtionForCleanup(ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<PushNotificationMessage>(OnPushNotificationMessage));

        AddSubscribtionForCleanup(_bus.Subscribe<GamePausedMessage>(OnGamePaused));
        AddSubscribtionForCleanup(_bus.Subscribe<GameResumedMessage>(OnGameResumed));

        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PushNotificationMessage(this, PushNotificationMessage.ActionType.Cancel));
        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PushNotificationMessage(this, PushNotificationMessage.ActionType.Clear));
    }

    /// <summary>
    /// When the app goes to the background, each login reminder is scheduled at the days its name
    /// tells (LoginReminder3: in 3 days).
    /// </summary>
    private void OnGamePaused(GamePausedMessage message)
    {
        foreach (PushNotificationMessage.PushNotificationType type in Enum.GetValues(typeof(PushNotificationMessage.PushNotificationType)))
        {
            var name = type.ToString();
            if (name.StartsWith("LoginReminder"))
            {
                // The digits after the prefix give the day count, times 86400 seconds per day:
                // LoginReminder14 gives 14 × 86400 = 1,209,600 seconds. Test and All lack the
                // prefix and are skipped; a new LoginReminder member without a trailing number
                // would make int.Parse throw.
                _bus.Publish(new PushNotificationMessage(this, PushNotificationMessage.ActionType.Add, type, int.Parse(name.Substring("LoginReminder".Length)) * 86400));
            }
        }
    }

    /// <summary>
    /// Back in the game, the reminders are cancelled and cleared as at the start.
    /// </summary>
    private void OnGameResumed(GameResumedMessage message)
    {
        _bus.Publish(new PushNotificationMessage(this, PushNotificationMessage.ActionType.Cancel));
        _bus.Publish(new PushNotificationMessage(this, PushNotificationMessage.ActionType.Clear));
    }

    private void AddNotification(PushNotificationMessage pushNotificationMessage)
    {
        if(pushNotificationMessage.NotificationType == PushNotificationMessage.PushNotificationType.Test && !UnityEngine.Debug.isDebugBuild)
            return;

        // Keys are built from the type name and lowercased: LoginReminder3 reads
        // push_notification_title_loginreminder3 and push_notification_description_loginreminder3.
        string title = Loca.Get(("push_notification_title_" + pushNotificationMessage.NotificationType).ToLower());
        string text = Loca.Get(("push_notification_description_" + pushNotificationMessage.NotificationType).ToLower());

        // The request code is the enum value plus one, so each reminder type has one fixed code
        // from 1 to 10, inside the codes 1 to 20 that the notification module schedules.
        uint requestCode = (uint)pushNotificationMessage.NotificationType + 1;
        // DeltaTime counts seconds from the local time of this call.
        DateTime fireDateTime = DateTime.Now.AddSeconds(pushNotificationMessage.DeltaTime);
        
        notificationModule.ScheduleLocalNotification(new Alvario.Modules.Notifications.UniqueNotification()
        {
            NotificationText = title,
            ActionButtonText = text,
            RequestCode = requestCode,
            FireDateTime = fireDateTime
        });
    }

    private void OnPushNotificationMessage(PushNotificationMessage pushNotificationMessage)
    {
        // Every action is logged before it is handled; Cancel and Clear ignore the type and call
        // the module's cancel-all and clear-all methods.
        Logger.Log("[PushNotification:] " + pushNotificationMessage.Action.ToString() + ": " + pushNotificationMessage.NotificationType + " in " + pushNotificationMessage.DeltaTime +"sec.", LogLevel.INFO);

        switch(pushNotificationMessage.Action)
        {
            case PushNotificationMessage.ActionType.Add:
                AddNotification(pushNotificationMessage);
                break;
            case PushNotificationMessage.ActionType.Cancel:
                notificationModule.CancelAllLocalNotifications();
                break;
            case PushNotificationMessage.ActionType.Clear:
                notificationModule.ClearAllNotifications();
                break;
        }
    }

    public override InitPriority Priority
    {
        get { return InitPriority.VeryHigh; }
    }
}
