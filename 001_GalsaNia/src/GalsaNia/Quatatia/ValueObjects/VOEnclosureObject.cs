/*
 * A placed object inside an enclosure, read through VOEnclosureObjectConverter as the attribute
 * names; the JsonProperty names tie PascalCase members to snake_case keys, and TemplateId reports
 * enclosure_object_id.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Park;
    using Newtonsoft.Json;

    [JsonConverter(typeof(VOEnclosureObjectConverter))]
    public class VOEnclosureObject : VOParkObject
    {
        public override int TemplateId
        {
            get
            {
                return enclosure_object_id;
            }
        }

        public int enclosure_object_id { get; set; }

        [JsonProperty("enclosure_instance_id")]
        public int EnclosureInstanceId { get; set; }

        /// <summary>
        /// Stays null unless the JSON supplies a value, as does ChargedAnimalId.
        /// </summary>
        public DeltaTime charged_until_delta { get; set; }

        [JsonProperty("charged_premium")]
        public int ChargedPremium { get; set; }

        [JsonProperty("charged_animal_id")]
        public int? ChargedAnimalId { get; set; }

        [JsonProperty("current_bonus")]
        public int CurrentBonus { get; set; }

        [JsonProperty("stage")]
        public int Stage { get; set; }
    }    
}
