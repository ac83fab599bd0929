/*
 * Per-type landmark settings: whether rewards and recharging are enabled, the price, the currency
 * and the charge count shown in the recharge popup.
 */
using Newtonsoft.Json;
using System;
using GalsaNia.Quatatia.ValueObjects;

[JsonObject, Serializable]
public class VOLandmarkTemplate : VOParkObjectTemplate
{
	[JsonProperty("chargeable")]
	public bool Chargeable { get; set; }

	[JsonProperty("charge_price")]
	public int ChargePrice { get;set; }

	[JsonProperty("charge_currency")]
	public string ChargeCurrency { get;set; }

	[JsonProperty("charges")]
	public int? Charges { get; set; }

	[JsonProperty("rewards_active")]
	public bool RewardsActive { get; set; }
}
