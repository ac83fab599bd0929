/*
 * Adds the previous rank to product highscore rows.
 */
namespace GalsaNia.Quatatia.Modules.Highscores
{
    public interface IHighscoreProductEntry : IHighscoreBaseEntry
    {
        int PreviousRank { get; set; }
    }
}
