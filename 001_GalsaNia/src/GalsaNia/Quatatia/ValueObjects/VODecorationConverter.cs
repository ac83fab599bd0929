/*
 * Turns one flat JSON object describing a placed decoration into a VODecoration by walking the
 * reader's tokens one at a time instead of loading a JObject. Each PropertyName token is
 * remembered, and the next value token is routed by its type (String, Integer, Float or Boolean)
 * to a switch on that remembered name. A field can therefore arrive as "12" or 12 and end up the
 * same, and water and food also accept fractional numbers. Reading stops at the first EndObject,
 * and the filled object is returned.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Park;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    public class VODecorationConverter : JsonCreationConverter<VODecoration>
    {
        /// <summary>
        /// Ignores both the requested type and the JSON object and always returns a new
        /// VODecoration with default field values.
        /// </summary>
        protected override VODecoration Create(Type objectType, JObject jObject)
        {
            return new VODecoration();
        }

        /// <summary>
        /// Expects the reader to sit on the object's StartObject token, since the first Read moves
        /// past it onto the first property; existingValue and serializer are not consulted.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var vod = new VODecoration();
            // Holds the name of the most recent property, so each value token is matched to the
            // key read just before it.
            string propname = string.Empty;

            while (reader.Read())
            {
                // JSON null and structural tokens such as StartObject carry no Value and are
                // skipped, so a null field keeps its default.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        propname = reader.Value.ToString();
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        // Keys with no case are ignored; a string that is not a whole number in
                        // int range, such as "12a" or "3000000000", makes int.Parse throw and
                        // aborts the read.
                        switch (propname)
                        {
                            case "id":
                                vod.id = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                vod.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                vod.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "flipped":
                                // Only the exact string "1" gives true; "0", "true" or any other
                                // text gives false.
                                vod.flipped = reader.Value.ToString() == "1";
                                break;
                            case "decoration_id":
                                vod.decoration_id = int.Parse(reader.Value.ToString());
                                break;
                            case "current_water":
                                // Parsed with the invariant culture, so "0.5" reads the same in
                                // every locale.
                                vod.current_water = float.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "current_food":
                                vod.current_food = float.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "charge_completion_delta":
                                // The parsed integer is wrapped in a new DeltaTime, so "30" gives
                                // new DeltaTime(30).
                                vod.charge_completion_delta = new DeltaTime(int.Parse(reader.Value.ToString()));
                                break;
                            case "cooldown_expires_delta":
                                vod.cooldown_expires_delta = new DeltaTime(int.Parse(reader.Value.ToString()));
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Integer tokens take the same fields as strings, including whole-number
                        // water and food values.
                        switch (propname)
                        {
                            case "current_water":
                                // An Integer token such as 4 is converted straight to 4.0f, with
                                // no text parsing.
                                vod.current_water = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                                break;
                            case "current_food":
                                vod.current_food = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                                break;
                            case "id":
                                vod.id = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                vod.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                vod.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "flipped":
                                // The number's text is compared, so 1 gives true and 0 or any
                                // other integer gives false.
                                vod.flipped = reader.Value.ToString() == "1";
                                break;
                            case "decoration_id":
                                vod.decoration_id = int.Parse(reader.Value.ToString());
                                break;
                            case "charge_completion_delta":
                                vod.charge_completion_delta = new DeltaTime(int.Parse(reader.Value.ToString()));
                                break;
                            case "cooldown_expires_delta":
                                vod.cooldown_expires_delta = new DeltaTime(int.Parse(reader.Value.ToString()));
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Float)
                    {
                        // A whole-number water or food value, such as 3, arrives as an Integer
                        // token, not a Float, and is read in the Integer branch above.
                        switch (propname)
                        {
                            case "current_water":
                                vod.current_water = float.Parse(reader.Value.ToString());
                                break;
                            case "current_food":
                                vod.current_food = float.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        // A JSON true or false is parsed back from its "True"/"False" text by
                        // bool.Parse.
                        if (propname == "flipped")
                        {
                            vod.flipped = bool.Parse(reader.Value.ToString());
                        }
                    }
                }

                // The check runs after the value handling, so the loop ends at the first EndObject
                // and leaves the reader on that token for the caller.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return vod;
        }
    }
}
