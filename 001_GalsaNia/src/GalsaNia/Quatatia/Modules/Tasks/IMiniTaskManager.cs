/*
 * Lists the user's mini-tasks and looks up the achievement tied to one of them.
 */
using GalsaNia.Quatatia.Modules.Achievements;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tasks {
public interface IMiniTaskManager {
    IEnumerable<IUserMiniTask> GetUserTasks();
    IUserAchievement GetAchievementForMiniTask(IUserMiniTask miniTask);
}
}
