/*
 * Adds a previous rank and a Level10 count to breeding highscore rows.
 */
namespace GalsaNia.Quatatia.Modules.Highscores
{
    public interface IHighscoreBreedingEntry : IHighscoreBaseEntry
    {
        int Level10 { get; set; }

        int PreviousRank { get; set; }
    }
}
