/*
 * JSON shape of an upgrade-finish reply, mapping snake_case keys such as upgrade_id and
 * completion_delta_time onto fields; granted_xp deserializes into ReceivedXp.
 */
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Upgrades.DataTransfer
{
    public class AssumeUpgradeFinishedResponse
    {
        [JsonProperty("upgrade_id")]
        public int UpgradeID { get; set; }
        [JsonProperty("finished")]
        public bool Finished;
        [JsonProperty("completion_delta_time")]
        public int CompletionDeltaTime;
        [JsonProperty("success")]
        public bool Success;
        [JsonProperty("granted_xp")]
        public ReceivedXp GrantedXP;
    }
}
