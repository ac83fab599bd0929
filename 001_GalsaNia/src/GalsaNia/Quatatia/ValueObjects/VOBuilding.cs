namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Modules.Upgrades;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.EntityModules;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A placed building. Its template is found through building_id. It is under construction
    /// while its completion time lies ahead and it is not yet completed.
    /// </summary>
    public class VOBuilding : VOParkObject, IConstructionData
    {
        public int building_id { get; set; }

        public override int TemplateId
        {
            get
            {
                return building_id;
            }
        }

        /// <summary>
        /// The money collected so far and not yet taken.
        /// </summary>
        public float money { get; set; }

        public float fillage { get; set; }

        /// <summary>
        /// How many premium worker slots are bought (0 to 2).
        /// </summary>
        public int unlocked_premium { get; set; }

        /// <summary>
        /// 1 once the upgrade worker slot is unlocked.
        /// </summary>
        public int unlocked_upgrade { get; set; }

        public int cur_max_production { get; set; }

        [JsonProperty("completion_time_delta")]
        [JsonConverter(typeof(DeltaTimeConverter))]
        public DeltaTime CompletionTime { get; set; }

        [JsonProperty("acceleration_time_delta")]
        [JsonConverter(typeof(DeltaTimeConverter))]
        public DeltaTime AccelerationTime { get; set; }

        /// <summary>
        /// Seconds taken off the completion time by one acceleration.
        /// </summary>
        [JsonProperty("acceleration_bonus")]
        public int AccelerationBonus { get; set; }

        /// <summary>
        /// Seconds to wait after one acceleration before the next.
        /// </summary>
        [JsonProperty("acceleration_interval")]
        public int AccelerationInterval { get; set; }

        [JsonProperty("completed")]
        public bool Completed { get; set; }

        public bool UnderConstruction
        {
            get
            {
                return !Completed && CompletionTime != null && CompletionTime.GetRemainingSeconds() > 0;
            }
        }

        public bool MayAccelerate
        {
            get
            {
                return UnderConstruction && (AccelerationTime == null || AccelerationTime.GetRemainingSeconds() <= 0);
            }
        }

        /// <summary>
        /// The upgrades of this building; linked after loading, not read from the building's own
        /// record.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<VOUpgrade> Upgrades { get; set; }
    }
}
