/*
 * Newtonsoft.Json target in which EmployeeId and both slot lists map through explicit snake_case
 * names, while Success and Employee use default name matching. Employee and the slots stay raw
 * JTokens.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class WorkerAssignedResponse
	{
        public WorkerAssignedResponse()
        {
        }

        [JsonProperty(PropertyName="employee_id")]
        public int EmployeeId { get; set; }

        public bool Success { get; set; }

        public JToken Employee { get; set; }

        [JsonProperty(PropertyName="production_slots")]
        public List<JToken> ProductionSlots { get; set; }

        [JsonProperty(PropertyName="buffed_production_slots")]
        public List<JToken> BuffedProductionSlots { get; set; }

	}
}
