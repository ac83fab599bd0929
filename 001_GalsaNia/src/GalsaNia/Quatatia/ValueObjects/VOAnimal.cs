namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.EntityModules;
    using Newtonsoft.Json;

    /// <summary>
    /// A placed animal. Its template is found through animal_id; a baby carries the time until it
    /// is grown in adult_date_delta.
    /// </summary>
    public class VOAnimal : VOParkObject, IBabyData
    {
        public int animal_id { get; set; }

        public override int TemplateId
        {
            get
            {
                return animal_id;
            }
        }

        public string name { get; set; }

        /// <summary>
        /// Null until the server has assigned a gender.
        /// </summary>
        [JsonProperty("gender")]
        public AnimalGender Gender { get; set; }

        public int? enclosure_instance_id { get; set; }

        public float current_food { get; set; }

        public float current_care { get; set; }

        public float current_happiness { get; set; }

        public int current_level { get; set; }

        public int productions_left { get; set; }

        [JsonConverter(typeof(DeltaTimeConverter))]
        public DeltaTime adult_date_delta { get; set; }

        [JsonConverter(typeof(DeltaTimeConverter))]
        public DeltaTime product_completion_delta { get; set; }

        [JsonConverter(typeof(DeltaTimeConverter))]
        public DeltaTime breeding_cooldown_expires_delta { get; set; }

        /// <summary>
        /// The seconds left until the product is complete, or null while nothing is produced.
        /// </summary>
        public int? ProductCompletion
        {
            get
            {
                return product_completion_delta != null ? product_completion_delta.GetRemainingSeconds() : null;
            }
        }
    }
}
