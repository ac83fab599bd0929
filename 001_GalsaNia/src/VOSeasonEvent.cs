/*
 * JSON data for a season event: buyable cards, card values, rewards, progress, its type and its
 * time range.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

[System.Serializable]
[JsonObject]
public class VOSeasonEvent
{
	/// <summary>
	/// A public field, not a property, filled from the buyable key.
	/// </summary>
	[JsonProperty("buyable")]
	public List<VOSeasonBuyableCard> BuyableCards;

	public List<VOCardValue> Cards { get; set; }

	public string Currency { get; set; }

	public bool Done { get; set; }

	/// <summary>
	/// Unlike VOCalendarEvent, these delta times are kept as sent and are not turned into
	/// realtime-based times.
	/// </summary>
	[JsonProperty("to_delta_time")]
	public int EndTime { get; set; }

	public string Name { get; set; }

	[JsonProperty("progress")]
	public int Progress { get; set; }

	public List<VOSeasonEventReward> Rewards { get; set; }

	public string Skin { get; set; }

	[JsonProperty("from_delta_time")]
	public int StartTime { get; set; }

	/// <summary>
	/// The from and to dates stay plain strings; nothing here parses them.
	/// </summary>
	[JsonProperty("from")]
	public string StartDate { get; set; }

	[JsonProperty("to")]
	public string EndDate { get; set; }

	[JsonProperty("type")]
	public int Type { get; set; }

	[JsonProperty("reward_card_id")]
	public int RewardCardId { get; set; }

	[JsonProperty("id")]
	public int Id {get; set;}
}
