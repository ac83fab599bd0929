/*
 * Base catalogue record with id, card id and type string; Name is read-only and returns
 * game_object_type.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using Newtonsoft.Json;
    using System;

    [JsonObject]
    [Serializable]
    public class VOParkObjectTemplate
    {
        public int id { get; set; }

        public int card_id { get; set; }

        public string game_object_type { get; set; }

        public string Name
        {
            get
            {
                return game_object_type;
            }
        }
    }
}
