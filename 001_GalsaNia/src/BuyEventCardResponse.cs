/*
 * Holds the server reply to buying an event card: the updated payment balance, and a data block
 * with the bought card and its season event, mapped by Newtonsoft with opt-in properties.
 */
using System;

using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Tasks;
using Newtonsoft.Json;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BuyEventCardResponse
{
	[JsonProperty("balance")]
	public GalsaNia.Quatatia.Payment.Balance Balance{ get; set;}

	[JsonProperty("data")]
	public DataDetail Data{ get; set;}

	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class DataDetail
	{
		[JsonProperty("card")]
		public VOCard Card{ get; set;}

		[JsonProperty("event")]
		public VOSeasonEvent Event{ get; set;}

	}

}
