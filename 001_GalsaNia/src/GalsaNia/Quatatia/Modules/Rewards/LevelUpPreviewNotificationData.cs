/*
 * Holds what the level-up preview popup needs: the next level's rewards and the player's current
 * level info, together with the common notification settings.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpPreviewNotificationData : INotificationData
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public ILevelUnlockRewards PreviewRewards { get; set; }

        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        public ILevel LevelInfo { get; set; }
        public bool Minimizeable { get; set; }
    }
}
