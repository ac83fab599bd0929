/*
 * JSON payload of a bought upgrade finish: the stage reached, the completion delta time and the
 * granted XP, which BuyFinishUpgradeRequest applies on success.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Upgrades.DataTransfer
{
    public class BuyFinishUpgradeData
    {
        [JsonProperty("stage")]
        public int Stage { get; set; }
        [JsonProperty("completion_delta_time")]
        public DeltaTime CompletionDeltaTime { get; set; }
        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXp { get; set; }

        public BuyFinishUpgradeData() { }
    }
}
