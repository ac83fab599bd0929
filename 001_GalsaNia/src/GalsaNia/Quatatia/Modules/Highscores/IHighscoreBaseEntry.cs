/*
 * Declares the fields every highscore row shares, and a provider of ready display texts plus the
 * row's user id.
 */
namespace GalsaNia.Quatatia.Modules.Highscores
{
    public interface IHighscoreBaseEntry
    {
        int Rank { get; set; }
        string UserName { get; set; }
        int Score { get; set; }
    }

    public interface IHighscoreFieldProvider
    {
        int UserId { get; }
        string RankText { get; }
        string NameText { get; }
        string ScoreText { get; }
    }
}
