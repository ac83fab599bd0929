/*
 * JSON payload of the wishing-well call. Each property maps a snake_case key and may be null,
 * which UseWishingWellRequest checks before applying it.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using GalsaNia.Quatatia.User;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System.Collections.Generic;

	public class WishingWellResponseData
	{
		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp
		{
			get;
			set;
		}

		[JsonProperty("production_slots")]
		public List<JToken> ProductionSlots
		{
			get;
			set;
		}

		[JsonProperty("wishing_well")]
		public JToken WishingWellData
		{
			get;
			set;
		}

		[JsonProperty("objects")]
		public JToken UpdatedParkObjects
		{
			get;
			set;
		}
	}
}
