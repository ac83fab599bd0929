/*
 * Payment response whose write-only Data setter reads the calendar child of the JSON token into
 * Calendar.
 */
using GalsaNia.Quatatia.Payment;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[System.Serializable]
[JsonObject]
public class VOOpenCalendarEntryResponse : PaymentResponse
{
	public VOCalendarEvent Calendar { get; private set; }

	public JToken Data {
		set {
			this.Calendar = value["calendar"].ToObject<VOCalendarEvent>();
		}
	}
}
