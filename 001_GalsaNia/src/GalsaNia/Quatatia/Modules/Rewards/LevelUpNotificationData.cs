/*
 * Carries the backend level-up result and whether the popup should play fireworks.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpNotificationData : BackendNotificationData
    {
        public LevelUpInfo LevelRewards { get; set; }

        public bool ShowFireworks { get; set; }
    }
}
