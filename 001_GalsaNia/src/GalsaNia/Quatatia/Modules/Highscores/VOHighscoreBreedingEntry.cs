/*
 * Breeding highscore row that adds the previous rank, read from the JSON key previous_rank, and a
 * Level10 value.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class VOHighscoreBreedingEntry : VOHighscoreEntry, IHighscoreBaseEntry, IHighscoreBreedingEntry
    {
        [JsonProperty("previous_rank")]
        public int PreviousRank { get; set; }

        public int Level10 { get; set; }
    }
}
