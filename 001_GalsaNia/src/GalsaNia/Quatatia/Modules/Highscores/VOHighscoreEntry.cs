/*
 * Highscore row read with Newtonsoft.Json from the keys user_id, rank, username and
 * highscore_value, exposing display strings for a list card.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class VOHighscoreEntry : IHighscoreBaseEntry, IHighscoreFieldProvider
    {
        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("rank")]
        public int Rank { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("highscore_value")]
        public int Score { get; set; }
        
        /// <summary>
        /// Virtual so that subclasses can change the shown text, as the level entry does for the
        /// score.
        /// </summary>
        public virtual string RankText { get { return Rank.ToString(); } }
        public virtual string NameText { get { return UserName; } }
        public virtual string ScoreText { get { return Score.ToString(); } }
    }
}
