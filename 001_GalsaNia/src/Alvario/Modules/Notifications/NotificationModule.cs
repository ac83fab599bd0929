using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Error;
using Alvario.Modules.Core;
using UnityEngine;

namespace Alvario.Modules.Notifications
{
    /// <summary>
    /// Schedules, cancels and clears Android local notifications through LocalNotificationAndroid.
    /// Request codes run from 1 to 20, and a new notification with the same code replaces the old
    /// one.
    /// </summary>
    public class NotificationModule : MonoBehaviour, IModule, INotificationModule
    {
        private const String FullClassName = "net.agasper.unitynotification.UnityNotificationManager";
        private const String MainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";
        private Queue<AlvarioNotification> _notifications;

        #region IModule Members

        public event EventHandler<NotificationModuleEventArgs> ErrorHandler;

        /// <summary>
        /// The queue is created here, so SendNotification must not run before OnRegister.
        /// </summary>
        public void OnRegister()
        {
            _notifications = new Queue<AlvarioNotification>();
        }

        public void OnGameInitialized()
        {

        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region ILocalNotificationModule Members

        /// <summary>
        /// The interval is passed as both the first delay and the repeat period, so the first alert
        /// comes one interval after scheduling. For example, a 2-hour interval gives 7200 seconds
        /// for both. Sound is only turned on or off by whether SoundPath is set; the path itself is
        /// not passed.
        /// </summary>
        private void SendLocalNotification(RepeatingNotification notification)
        {
            LocalNotificationAndroid.SendRepeatingNotification(
                (int)notification.RequestCode,
                (long)notification.RepeatingInterval.TotalSeconds,
                (long)notification.RepeatingInterval.TotalSeconds,
                notification.ActionButtonText,
                notification.NotificationText,
                Color.white,
                !String.IsNullOrEmpty(notification.SoundPath),
                notification.Vibrate,
                notification.ShowLight,
                String.Empty
            );
        }

        private void SendLocalNotification(UniqueNotification notification)
        {
            // The delay is measured against DateTime.Now, so FireDateTime should be local time.
            // Timezone is not read.
            double fireDateTime = (notification.FireDateTime - DateTime.Now).TotalSeconds;
            // A past fire date raises ErrorHandler and schedules nothing. With no handler
            // attached, the call is dropped without any notice.
            if (fireDateTime < 0)
            {
                if (ErrorHandler != null)
                {
                    ErrorHandler(this, new NotificationModuleEventArgs { ErrorMsg = "FireDate lays in the past!" });
                }
                return;
            }

            try
            {
                // The delay can't be negative here, since negative values returned above. The cast
                // to long drops the fraction, so 90.7 seconds becomes 90.
                double delay = Math.Max(0, fireDateTime);
                // Vibrate and the sound flag are passed in the reverse order to the repeating
                // call. Keep each order matched to its own native method.
                LocalNotificationAndroid.SendNotification(
                (int)notification.RequestCode,
                (long)delay,
                notification.ActionButtonText,
                notification.NotificationText,
                Color.white,
                notification.Vibrate,
                !String.IsNullOrEmpty(notification.SoundPath),
                notification.ShowLight,
                String.Empty,
                LocalNotificationAndroid.NotificationExecuteMode.Exact
                );
            }
            catch (Exception ex)
            {
                if (ErrorHandler != null)
                {
                    ErrorHandler(this, new NotificationModuleEventArgs { ErrorMsg = ex.Message });
                }
            }
        }

        /// <summary>
        /// Codes outside 1 to 20 are ignored without any error, so they never collide with the
        /// fixed range that CancelAllLocalNotifications clears.
        /// </summary>
        public void ScheduleLocalNotification(AlvarioNotification notification)
        {
            if(notification.RequestCode > 20 || notification.RequestCode < 1)
            {
                return;
            }

	       	AddNotification(notification);
        }

        /// <summary>
        /// A notification that is neither unique nor repeating is reported through ErrorHandler
        /// and not scheduled.
        /// </summary>
        private void AddNotification(AlvarioNotification notification)
        {
            var uniqueNotification = notification as UniqueNotification;
            var repeatingNotification = notification as RepeatingNotification;
            if (uniqueNotification != null)
            {
                SendLocalNotification(uniqueNotification);
            }
            else if (repeatingNotification != null)
            {
                SendLocalNotification(repeatingNotification);
            }
            else if (ErrorHandler != null)
            {
                ErrorHandler(this, new NotificationModuleEventArgs { ErrorMsg = "Unsupported notification type!" });
            }
        }

        public void CancelLocalNotification(AlvarioNotification notification)
        {
            // Codes are not range-checked here. A value above int.MaxValue wraps to a negative
            // number when cast.
            LocalNotificationAndroid.CancelNotification((int)notification.RequestCode);
        }

        public void CancelAllLocalNotifications()
        {
            // Runs from 0 to 20 inclusive, which covers every code that ScheduleLocalNotification
            // accepts.
            for (int i = 0; i <= 20; i++)
            {
                LocalNotificationAndroid.CancelNotification(i);
            }
        }

        /// <summary>
        /// Bug fix: open notification prevents vibration or sound at later notifications.
        /// </summary>
        public void ClearAllNotifications()
        {
            LocalNotificationAndroid.ClearAllNotifications();
        }

        /// <summary>
        /// Drains the whole queue in one frame and never yields a frame in between.
        /// </summary>
        private IEnumerator SendNotification()
        {
            while(_notifications.Count > 0)
            {
                AlvarioNotification notification = _notifications.Dequeue();

                if (notification is UniqueNotification)
                {
                	SendLocalNotification(notification as UniqueNotification);
                }
                else
                {
					SendLocalNotification(notification as RepeatingNotification);
                }
            }
            yield break;
        }

        #endregion
    }

    /// <summary>
    /// Event Arguments when an error occures.
    /// </summary>
    public class NotificationModuleEventArgs : EventArgs
    {
        /// <summary>
        /// The message from a rejected fire date or from the caught exception.
        /// </summary>
        public String ErrorMsg;
    }

    /// <summary>
    /// Container class to store datas about a local notification.
    /// </summary>
    public class AlvarioNotification
    {
        /// <summary>
        /// Text of the action button in the notification bar.
        /// </summary>
        public String ActionButtonText;

        /// <summary>
        /// Text that will be shown in the notification.
        /// </summary>
        public String NotificationText;

        /// <summary>
        /// Path to image in Resources folder to be shown in notification bar. Without ending.
        /// </summary>
        public String ImagePath;

        /// <summary>
        /// Path to a sound object. A sound is played when a notification occures if this is set.
        /// </summary>
        public String SoundPath;

        /// <summary>
        /// The mobile will vibrate if this is set to true.
        /// </summary>
        public bool Vibrate;

        /// <summary>
        /// An color animation of your device will turn on.
        /// </summary>
        public bool ShowLight;

        /// <summary>
        /// If you schedule two notifications with the same RequestCode consecutively, the first one/recent will be 
        /// overriden and replaced by the second one. This generates a unique ID for each notification. But alert, 
        /// If two notification have the same Request-Code the first one will be overriden!
        /// </summary>
        public uint RequestCode;
    }

    /// <summary>
    /// Notification that repeates every time span you define as Interval.
    /// </summary>
    public class RepeatingNotification : AlvarioNotification
    {
        /// <summary>
        /// Interval specifies the time between two notifications.
        /// </summary>
        public TimeSpan RepeatingInterval;
    }

    /// <summary>
    /// A notification that fires once, at FireDateTime.
    /// </summary>
    public class UniqueNotification : AlvarioNotification
    {
        /// <summary>
        /// FireDate defines when to invoke the notification. Think about your device's date obviously.
        /// </summary>
        public DateTime FireDateTime;

        /// <summary>
        /// Specifies the time zone to use when initializes the FireDate.
        /// </summary>
        public TimeZoneInfo Timezone;
    }
}
