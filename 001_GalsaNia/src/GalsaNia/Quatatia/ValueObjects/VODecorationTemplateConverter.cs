namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Core.Util;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Payment;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Reads a decoration template. It skips over the nested "probability" object so that its
    /// closing brace does not end the record.
    /// </summary>
    public class VODecorationTemplateConverter : JsonCreationConverter<VODecorationTemplate>
    {
        protected override VODecorationTemplate Create(Type objectType, JObject jObject)
        {
            return new VODecorationTemplate();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var vod = new VODecorationTemplate();
            string propname = string.Empty;
            // This flag is true while the reader is inside "probability". EndObject tokens seen
            // during that time do not stop the loop.
            bool isArray = false;
            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        propname = reader.Value.ToString();
                    }

            
                    // String and Integer tokens share one switch, because int.Parse accepts the
                    // text of either kind.
                    if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Integer)
                    {
                        switch (propname)
                        {
                            case "id":
                                vod.id = int.Parse(reader.Value.ToString());
                                break;
                            case "card_id":
                                vod.card_id = int.Parse(reader.Value.ToString());
                                break;
                            case "game_object_type":
                                vod.game_object_type = reader.Value.ToString();
                                break;
                            case "popularity":
                                vod.popularity = int.Parse(reader.Value.ToString());
                                break;
                            case "decoration_type":
                                vod.decoration_type = reader.Value.ToString();
                                break;
                            case "need_xp":
                                vod.need_xp = int.Parse(reader.Value.ToString());
                                break;
                            case "charge_duration":
                                vod.charge_duration = int.Parse(reader.Value.ToString());
                                break;
                            case "charge_price_id":
                                // Setting this id is what makes ChargePrice non-null.
                                vod.charge_price_id = int.Parse(reader.Value.ToString());
                                break;
                            case "charge_price":
                                vod.charge_price = int.Parse(reader.Value.ToString());
                                break;
                            case "charge_min_level":
                                vod.charge_min_level = int.Parse(reader.Value.ToString());
                                break;
                            case "charge_currency":
                                // The currency name is turned into the Currency enum. The true
                                // argument is passed to EnumConverter and is not explained here.
                                vod.charge_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
                                break;
                            case "charge_xp":
                                vod.charge_xp = int.Parse(reader.Value.ToString());
                                break;
                            case "chargeable":
                                // Only "1" or 1 counts as true here. The boolean form is handled
                                // below.
                                vod.chargeable = reader.Value.ToString() == "1";
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        switch (propname)
                        {
                            case "chargeable":
                                vod.chargeable = bool.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.StartObject)
                    {
                        // Fields inside "probability" keep propname set to their own keys, so they
                        // do not match the template cases.
                        if (propname == "probability")
                        {
                            isArray = true;
                        }
                    } else if (reader.TokenType == JsonToken.EndObject && propname == "probability")
                    {
                        isArray = false;
                    }
                }

                // EndObject has no value, so this test sits outside the value branch. The record
                // ends at the first EndObject seen while outside "probability".
                if (reader.TokenType == JsonToken.EndObject && isArray == false)
                {
                    break;
                }
            }

            return vod;
        }
    }
}
