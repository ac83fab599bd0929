/*
 * Defines achievement templates with a seven-step quality scale.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    /// <summary>
    /// Values start at 1, so default(AchievementQuality), which is 0, matches no named member.
    /// </summary>
    public enum AchievementQuality
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5,
        Sixth = 6,
        Seventh = 7
    }

    public interface IAchievement
    {
        int Id { get; set; }
        string Name { get; set; }
        AchievementQuality Quality { get; set; }
        string Task { get; set; }
        string TaskName { get; set; }
    }
}
