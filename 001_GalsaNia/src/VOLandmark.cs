/*
 * Server-side landmark record. The reward countdown is stored as a deadline on Unity's real-time
 * clock, so reading it gives the seconds that remain.
 */
using System;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject]
[Serializable]
public class VOLandmark : VOParkObject
{
	[JsonProperty("landmark_id")]
	public int LandmarkId { get; set; }

	[JsonProperty("park_id")]
	public int ParkId { get; set; }

	[JsonProperty("charges_left")]
	public int? Charges { get; set; }

	[JsonProperty("reward_duration")]
	public int RewardDuration { get; set; }

	private int deltatime;
	[JsonProperty("reward_delta_time")]
	public int RewardDeltaTime
	{
		// Example: setting 300 at realtime 10.4 stores 310, and reading at 100.6 returns 310 − 101
		// = 209. After the deadline the value goes negative.
		get { return deltatime - Mathf.RoundToInt(Time.realtimeSinceStartup); }
		set { deltatime = Mathf.RoundToInt(Time.realtimeSinceStartup + value); }
	}

	public override int TemplateId { get { return LandmarkId; } }
}
