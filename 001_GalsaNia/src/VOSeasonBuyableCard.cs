using Newtonsoft.Json;

using UnityEngine;

[System.Serializable]
[JsonObject]
public class VOSeasonBuyableCard
{
	private float intervalDelta;

	[JsonProperty("buyed")]
	public int BoughtAmount { get; set; }

	[JsonProperty("buyed_total")]
	public int BoughtAmountTotal { get; set; }

	[JsonProperty("card_id")]
	public int CardId { get; set; }

	/// <summary>
	/// As in VOCalendarEvent, the stored field is absolute, and reads give the whole seconds left,
	/// rounded. Example: setting 3600 at realtime 10.4 stores 3610.4, and reading at 20.0 gives
	/// 3590.
	/// </summary>
	[JsonProperty("interval_delta")]
	public int IntervalDeltaTime
	{
		get {
			return Mathf.RoundToInt(this.intervalDelta - Time.realtimeSinceStartup);
		}
		set {
			this.intervalDelta = value + Time.realtimeSinceStartup;
		}
	}

	[JsonProperty("interval_repeat")]
	public int IntervalRepeat { get; set; }

	[JsonProperty("max")]
	public int MaxAmount { get; set; }

	[JsonProperty("max_total")]
	public int MaxAmountTotal { get; set; }
}
