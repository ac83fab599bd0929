// Stand-in for engine-side plug-ins (Android local notifications, Mobile App Tracking, Flurry analytics): not the
// plug-ins. Nothing is scheduled or sent anywhere; calls are accepted and logged at most.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Android local notifications: there is no device. What is scheduled is kept and logged with its fire time
/// (the delay is in seconds), and a cancel of a scheduled one is logged.</summary>
public static class LocalNotificationAndroid {
  public enum NotificationExecuteMode { Inexact = 0, Exact = 1, ExactAndAllowWhileIdle = 2 }

  static readonly HashSet<int> Scheduled = new HashSet<int>();

  public static void SendNotification(int id, long delay, string title, string message, Color bgColor,
    bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "",
    NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact) {
    Schedule(id, delay, title, message);
  }

  public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message,
    Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "") {
    Schedule(id, delay, title, message);
  }

  static void Schedule(int id, long delay, string title, string message) {
    Scheduled.Add(id);
    Debug.Log("Local notification " + id + " \"" + title + "\" (" + message + ") at " + DateTime.Now.AddSeconds(delay).ToString("yyyy-MM-dd HH:mm:ss"));
  }

  public static void CancelNotification(int id) {
    if (Scheduled.Remove(id)) Debug.Log("Local notification " + id + " cancelled");
  }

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
