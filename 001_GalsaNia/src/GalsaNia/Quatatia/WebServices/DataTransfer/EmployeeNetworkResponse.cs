/*
 * JSON-mapped employee network entry from the park simulation reply: pin clicks left, a plant id
 * and a list of integer ids.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
	public class EmployeeNetworkResponse {

		[JsonProperty("pinClicksLeft")]
		public int PinClicksLeft { get; set; }

        [JsonProperty("plantId")]
		public int              PlantId     { get; set; }

        [JsonProperty("network")]
		public List<int>        Network     { get; set; }

	}
}
