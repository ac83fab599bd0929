/*
 * Payment response for ending a slot cooldown, carrying the server's raw JSON in Data.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

public class FinishTradeslotCooldownResponse : PaymentResponse
{
	public FinishTradeslotCooldownResponse(){}

	public JToken Data { get; set;}
}
