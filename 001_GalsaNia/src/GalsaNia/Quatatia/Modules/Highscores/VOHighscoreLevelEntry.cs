/*
 * Level highscore row whose score text also shows the level.
 */
namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class VOHighscoreLevelEntry : VOHighscoreEntry, IHighscoreBaseEntry, IHighscoreLevelEntry
    {
        public int Level { get; set; }

        public override string ScoreText
        {
            // For example, Score 1200 and Level 7 give "1200 (7)".
            get { return Score + " (" + Level + ")"; }
        }
    }
}
