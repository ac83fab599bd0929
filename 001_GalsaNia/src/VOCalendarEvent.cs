/*
 * Holds one calendar event as read from JSON, turning the server's relative from and to offsets
 * into times based on Time.realtimeSinceStartup. Text colors come from localization keys built
 * from the event name.
 */
using GalsaNia.Quatatia.Services;

using Newtonsoft.Json;

using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
[JsonObject]
public class VOCalendarEvent
{
	private float fromDelta;
	private float toDelta;

	public List<VOCalendarEntry> Entries { get; set; }
	[JsonProperty("from_delta")]
	public float FromDelta { 
		get {
			return this.fromDelta - Time.realtimeSinceStartup;
		}
		set {
			this.fromDelta = value + Time.realtimeSinceStartup;
		}
	}

	public int Id { get; set; }
	public string Name { get; set; }
	public string Skin { get; set; }
	[JsonProperty("to_delta")]
	public float ToDelta { 
		get {
			return this.toDelta - Time.realtimeSinceStartup;
		}
		set {
			this.toDelta = value + Time.realtimeSinceStartup;
		}
	}

	public string NormalTextColor {
		get {
			// Looks up calendar_event_<Name>_normal_text_color; if that key is missing, the fixed
			// fallback string is returned.
			if (Loca.Has("calendar_event_" + this.Name + "_normal_text_color")) {
				return Loca.Get("calendar_event_" + this.Name + "_normal_text_color");
			}
			else {
				return "#000000FF";
			}
		}
	}

	public string ExpiredTextColor {
		get {
			// Same lookup with the _expired_text_color key, and the same fallback.
			if (Loca.Has("calendar_event_" + this.Name + "_expired_text_color")) {
				return Loca.Get("calendar_event_" + this.Name + "_expired_text_color");
			}
			else {
				return "#000000FF";
			}
		}
	}
}
