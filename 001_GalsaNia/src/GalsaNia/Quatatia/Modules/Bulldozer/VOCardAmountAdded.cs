/*
 * JSON data object pairing a card id with the amount added, read from card_id and added.
 */
using System;
using Newtonsoft.Json;
namespace Galsania.Quatatia.Modules.Bulldozer
{
    [JsonObject, Serializable]
    public class VOCardAmountAdded
    {
        [JsonProperty("card_id")]
        public int CardId { get; set; }

        [JsonProperty("added")]
        public int AddedAmount { get; set; }
    }
}
