/*
 * Pairs a card id, read from card_id, with an integer value.
 */
using Newtonsoft.Json;

[System.Serializable]
[JsonObject]
public class VOCardValue
{
	[JsonProperty("card_id")]
	public int Id { get; set; }

	public int Value { get; set; }
}
