/*
 * Holds one breeding process between two animals in an enclosure, mapped from snake_case JSON
 * fields by Newtonsoft attributes. IsInvolved reports whether an animal instance id is either
 * parent.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Breeding
{
    public class VOBreedingProcess
    {

        /// <summary>
        /// Id has no JsonProperty, so it maps under its own name. BreedingWindow uses -1 for a
        /// preview process.
        /// </summary>
        public int Id { get; set; }
        [JsonProperty("enclosure_instance_id")]
        public int EnclosureInstanceId { get; set; }
        [JsonProperty("animal_instance_id1")]
        public int MaleId { get; set; }
        [JsonProperty("animal_instance_id2")]
        public int FemaleId { get; set; }
        [JsonProperty("completion_delta_time")]
        public DeltaTime CompletionDeltaTime { get; set; }
        [JsonProperty("fodder")]
        public bool BonusFodder { get; set; }
        [JsonProperty("breeding_prob")]
        public float BaseBreedingProp { get; set; }
        [JsonProperty("rolled")]
        public bool RolledByServer { get; set; }
        [JsonProperty("breeded_level")]
        public int BreededLevel { get; set; }

        /// <summary>
        /// Has no JSON name attribute, so it maps under its property name rather than a server
        /// field.
        /// </summary>
        public bool RequestedRolling { get; set; }

        public bool IsInvolved(int animalInstanceId)
        {
            return this.FemaleId == animalInstanceId || this.MaleId == animalInstanceId;
        }

    }
}
