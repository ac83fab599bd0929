/*
 * One reveal result: a non-empty Error marks failure; otherwise it holds the updated counts, the
 * next reveal price, the revealed card and its slot.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
namespace GalsaNia.Quatatia.Modules.Booster.DataTransfer
{
    public class RevealCardResponse
    {
        public string Error { get; set; }
        [JsonProperty("reveals_left")]
        public int RevealsLeft { get; set; }
        [JsonProperty("cards_left")]
        public int CardsLeft { get; set; }
        [JsonProperty("price")]
        public VOPrice RevealPrice { get; set; }
        public VOBoosterCard Card { get; set; }
        /// <summary>
        /// The slot arrives in the JSON field nr.
        /// </summary>
        [JsonProperty("nr")]
        public int SlotId { get; set; }
    }
}
