/*
 * Carries a server reply with the updated park, any newly spawned objects and an optional merchant
 * slot. Json.NET fills each field by its field name, except where JsonProperty gives another name.
 */
using GalsaNia.Assets.Park.Debris;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Assets.Quatatia.Park.Debris.DataTransfer
{
	public class VODataResponse
	{
		public VOPark park;

		public VONewObjects newObjects;

		/// <summary>
		/// Filled from the JSON key "merchant_slot" rather than from the field name.
		/// </summary>
		[JsonProperty("merchant_slot")]
		public VOMerchantTaskSlot NewMerchant;

		public VODataResponse()
		{
		}
	}
}
