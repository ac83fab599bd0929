/*
 * Declares fetching highscores of each kind, with a top-only switch, and reading a typed result
 * back by kind.
 */
using GalsaNia.Quatatia.Modules.Highscores.DataTransfer;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    public interface IHighscoreManager
    {
        /// <summary>
        /// T is unconstrained, so the caller picks the entry type that matches the given
        /// HighscoreType.
        /// </summary>
        HighScoreResult<T> GetHighScoreResult<T>(HighscoreType type);
        void RetrieveHighscore(bool topOnly);
        void RetrieveBreedingHighscore(bool topOnly, int animalId);
        void RetrieveAchievementHighscore(bool topOnly);
        void RetrieveProductHighscore (bool topOnly, int category);
    }
}
