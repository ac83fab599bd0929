// Stand-in for engine-side plug-ins (Android local notifications, Mobile App Tracking, Flurry analytics): not the
// plug-ins. Nothing is scheduled or sent anywhere; calls are accepted and logged at most.
using UnityEngine;

/// <summary>Android local notifications: there is no device, so nothing is scheduled.</summary>
public static class LocalNotificationAndroid {
  public enum NotificationExecuteMode { Inexact = 0, Exact = 1, ExactAndAllowWhileIdle = 2 }

  public static void SendNotification(int id, long delayMs, string title, string message, Color bgColor,
    bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "",
    NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact) { }

  public static void SendRepeatingNotification(int id, long delayMs, long timeoutMs, string title, string message,
    Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "") { }

  public static void CancelNotification(int id) { }
  public static void ClearAllNotifications() { }
}

/// <summary>Install and event tracking: nothing is sent.</summary>
public static class MobileAppTrackingManager {
  public enum Events { TutorialDone, LevelUp }
  public static void TrackEvent(Events e) { }
  public static void TrackEvent(Events e, int value) { }
}

/// <summary>Flurry analytics: nothing is sent.</summary>
public sealed class FlurryAgent {
  public static FlurryAgent Instance { get; } = new FlurryAgent();
  public void onStartSession(string apiKey) { }
  public void onEndSession() { }
  public void logEvent(string eventId) { }
  public void setLogEnabled(bool enabled) { }
}
