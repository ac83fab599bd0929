/*
 * JSON data for a level challenge. The remaining time is stored as a deadline on Unity's real-time
 * clock, so the getter counts down. Example: setting 60 at 10 s after startup stores 70, and
 * reading at 25 s gives 45.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject, Serializable]
public class VOLevelChallenge
{
	private int remainingTime;

	[JsonProperty("timeRemain")]
	public int RemainingTime
	{
		get
		{
			return Mathf.RoundToInt(this.remainingTime - Time.realtimeSinceStartup);
		}
		set
		{
			this.remainingTime = Mathf.RoundToInt(value + Time.realtimeSinceStartup);
		}
	}

	[JsonProperty("levelStart")]
	public int StartLevel
	{
		get;
		set;
	}

	[JsonProperty("levelTarget")]
	public int TargetLevel
	{
		get;
		set;
	}

	[JsonProperty("xpRemain")]
	public int RemainingXp
	{
		get;
		set;
	}

	[JsonProperty("xpTarget")]
	public int TargetXp
	{
		get;
		set;
	}

	[JsonProperty("challengeId")]
	public int Id
	{
		get;
		set;
	}
}
