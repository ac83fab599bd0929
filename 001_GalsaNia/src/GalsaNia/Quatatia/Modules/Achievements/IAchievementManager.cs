/*
 * Declares queries for the user's achievements, either all of them or only those of one quality.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public interface IAchievementManager
    {
        IEnumerable<IUserAchievement> GetUserAchievements ();
        IEnumerable<IUserAchievement> GetUserAchievements(AchievementQuality quality);
    }
}
