/*
 * Holds one calendar entry read from JSON: content, size, position, prices and timing. Two
 * write-only string properties turn server status texts into enum states, and any unknown text
 * falls back to NotReady or Closed. DefaultTypeData keeps its deltas as points on the
 * realtimeSinceStartup clock, so reading them gives the seconds remaining.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Rewards;

[System.Serializable]
[JsonObject]
public class VOCalendarEntry
{
	public enum State
	{
		OpenableForPremium,
		Default,
		NotReady,
	}

	public enum OpenState
	{
		Openable,
		Closed,
		Open,
		Opened
	}

	public VOSeasonEventReward Content { get; set; }
	public int Height { get; set; }
	public int Id { get; set; }
	public string Name { get; set; }

	[JsonProperty("open_price")]
	public VOPrice OpenPrice { get; set; }
	[JsonProperty("open_status")]
	public string OpenStatus 
	{ 
		// Only "premium_later" and "default" are recognised. Any other text, including null, gives
		// NotReady.
		set
		{
			switch (value)
			{
				case "premium_later": CurrentState = State.OpenableForPremium; break;
				case "default": CurrentState = State.Default; break;
				default: CurrentState = State.NotReady; break;
			}
		}
	}
	public State CurrentState { get; private set; }
	public OpenState CurrentOpenState { get; set; }

	[JsonProperty("x")]
	public int PositionX { get;  set; }
	[JsonProperty("y")]
	public int PositionY { get; set; }
	public string Status
	{
		set
		{
			// "opened" and "open" both map to Open, so this setter never assigns Opened. Any
			// unknown text means Closed.
			switch (value)
			{
				case "openable": 
					CurrentOpenState = OpenState.Openable; 
					break;
				case "opened":
				case "open":
					CurrentOpenState = OpenState.Open;
					break;
				default: CurrentOpenState = OpenState.Closed; break;
			}
		}
	}

	public class DefaultTypeData
	{
		/// <summary>
		/// Stored as realtimeSinceStartup plus the received delta. For example, 60 received at 10 s
		/// is stored as 70, and read at 25 s it returns 45.
		/// </summary>
		private float fromDelta;
		[JsonProperty("from_delta")]
		public float FromDelta 
		{ 
			get { return fromDelta-Time.realtimeSinceStartup; }
			set { fromDelta = value + Time.realtimeSinceStartup; }
		}

		[JsonProperty("open_price")]
		public VOPrice OpenPrice { get; set; }

		/// <summary>
		/// Same scheme as fromDelta: the getter returns the seconds left, which turn negative once
		/// that point has passed.
		/// </summary>
		private float toDelta;
		[JsonProperty("to_delta")]
		public float ToDelta
		{
			get { return toDelta-Time.realtimeSinceStartup; }
			set { toDelta = value + Time.realtimeSinceStartup; }
		}
	}

	[JsonProperty("type_default")]
	public DefaultTypeData TypeDefault { get; set; }
	[JsonProperty("update_delta")]
	public int UpdateDelta { get; set; }
	[JsonProperty("visual_type")]
	public string VisualType { get; set; }
	public int Width { get; set; }

}
