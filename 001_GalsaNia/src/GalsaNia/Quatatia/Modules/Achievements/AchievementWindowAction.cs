/*
 * A BaseWindowAction that adds one settable user achievement and no behavior of its own.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class AchievementWindowAction : BaseWindowAction
    {
        public AchievementWindowAction()
        {
        }

        public IUserAchievement Achievement { get; set; }
    }
}
