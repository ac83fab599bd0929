using System;
using Alvario.Modules.Core;

namespace Alvario.Modules.Notifications
{
   /// <summary>
   /// Extends IModule, so setup belongs in OnRegister and teardown in Dispose, as IModule's
   /// comments describe.
   /// </summary>
   public interface INotificationModule :  IModule
   {      
		
		/// <summary>
		/// Only handlers attached when an error is raised receive it, so subscribe before
		/// scheduling.
		/// </summary>
		event EventHandler<NotificationModuleEventArgs> ErrorHandler;
       
		/// <summary>
		/// schedule a device local notification. For the device itself it is required to listen to the
		/// OnSystemNotification() callback from the NativeModule.
		/// <remarks>
		/// Only Notifications with a delay greater than zero are registered.
		/// If you need an immediate registration call Execute() in NotifyAfterDelay
		/// </remarks>
		/// </summary>
		/// <param name="notification"></param>
		void ScheduleLocalNotification (AlvarioNotification notification);

		/// <summary>
		/// Cancels the local notification, including the native local system notification if present.
		/// </summary>
		/// <param name="notification"></param>
		void CancelLocalNotification (AlvarioNotification notification);

		/// <summary>
		/// Cancels all local notifications, including the native local system notifications if present.
		/// </summary>
		void CancelAllLocalNotifications ();

		/// <summary>
		/// Clears all notifications currently in the native notification area. Also the local module notifications
		/// are cleared
		/// </summary>
		void ClearAllNotifications ();


   }
}
