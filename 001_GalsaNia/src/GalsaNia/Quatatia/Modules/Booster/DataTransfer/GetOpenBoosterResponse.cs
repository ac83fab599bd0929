/*
 * Reply of getOpenBooster that also serves as the live booster game state. When Available is true,
 * the counts, reveal price, cards and names describe the open booster; otherwise Boosters and
 * BoosterPrices list what can be opened.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.Booster.DataTransfer
{
    public class GetOpenBoosterResponse : IBoosterGameData
    {
        public bool Available { get; set; }
        [JsonProperty("reveals_left")]
        public int RevealsLeft { get; set; }
        [JsonProperty("cards_left")]
        public int CardsLeft { get; set; }
        [JsonProperty("price")]
        public VOPrice RevealPrice { get; set; }
        public List<VOBoosterCard> Cards { get; set; }
        public List<VOBoosterListEntry> Names { get; set; }
        public List<VOBooster> Boosters { get; set; }
        [JsonProperty("booster_prices")]
        public List<VOBoosterPrice> BoosterPrices { get; set; }

        /// <summary>
        /// Has no JSON name attribute; BoosterManager sets it from the first card's BoosterId.
        /// </summary>
        public int BoosterId { get; set; }
    }
}
