/*
 * Adds the player's level to level highscore rows.
 */
namespace GalsaNia.Quatatia.Modules.Highscores
{
    public interface IHighscoreLevelEntry : IHighscoreBaseEntry
    {
        int Level { get; set; }
    }
}
