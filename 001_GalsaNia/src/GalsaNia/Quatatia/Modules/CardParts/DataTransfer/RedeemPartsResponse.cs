/*
 * Redeem reply; on Success it carries the newly granted card, the id of the spent part card and
 * that part's remaining count.
 */
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.CardParts.DataTransfer
{
    public class RedeemPartsResponse
    {
        public bool Success { get; set; }

        [JsonProperty("new_card")]
        public VOCard NewCard { get; set; }

        [JsonProperty("part_card_id")]
        public int PartCardId { get; set; }

        [JsonProperty("new_part_count")]
        public int NewPartCount { get; set; }
    }
}
