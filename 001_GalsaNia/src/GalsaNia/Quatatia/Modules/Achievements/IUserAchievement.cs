/*
 * Describes one user's progress on an achievement template, linking its task and a nullable finish
 * time.
 */
using System;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public interface IUserAchievement
    {
        DateTime? Finished { get; set; }
        ITask Task { get; set; }
        int Id { get; set; }
        IAchievement Template { get; set; }

        bool IsFinished ();
    }
}
