using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia
{
    /// <summary>
    /// Tracks the milestones of a player's career through the app tracking; nothing is sent while
    /// no AppTracking is running.
    /// </summary>
    public static class MobileAppTrackingManager
    {
        public enum Events
        {
            TutorialDone,
            LevelUp
        }

        /// <summary>
        /// A value other than 0, such as the level reached, is sent with the event name:
        /// "LevelUp_12".
        /// </summary>
        public static void TrackEvent(Events trackingEvent, int value = 0)
        {
            if (AppTracking.Instance == null)
            {
                return;
            }
            AppTracking.Instance.TrackEvent(value == 0 ? trackingEvent.ToString() : trackingEvent + "_" + value);
        }
    }
}
