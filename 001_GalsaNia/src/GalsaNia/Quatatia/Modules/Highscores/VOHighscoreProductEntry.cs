/*
 * Product category highscore row that adds the previous rank, read from the JSON key
 * previous_rank.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class VOHighscoreProductEntry : VOHighscoreEntry, IHighscoreBaseEntry, IHighscoreProductEntry
    {
        [JsonProperty("previous_rank")]
        public int PreviousRank { get; set; }
    }
}
