/*
 * Published by AchievementManager when its first user-achievement load completes; it carries only
 * the sender.
 */
using GalsaNia.Core.Messages;

namespace Galsania.Quatatia.Modules.Achievements.Messages
{
    public class AchievementsInitializedMessage : MessageBase
    {
        public AchievementsInitializedMessage(object sender)
            : base(sender)
        {
        }
    }
}
