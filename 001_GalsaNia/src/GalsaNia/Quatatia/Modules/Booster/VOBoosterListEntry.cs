/*
 * Row of a booster's card list: the id from JSON id, a reveal flag the window sets, and the card.
 */
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class VOBoosterListEntry
    {
        [JsonProperty("id")]
        public int CardId { get; set; }

        public bool Revealed { get; set; }

        public ICard Card { get; set; }
    }
}
