/*
 * Builds a VOEnclosureObjectTemplate from one flat JSON object by reading tokens in sequence and
 * routing each value by the last property name. Numeric fields accept numeric strings or JSON
 * integers, while game_object_type, enclosure_object_type and dimension are set only from strings.
 * The first EndObject ends reading, and fields with no matching case keep their defaults.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Helper;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    public class VOEnclosureObjectTemplateConverter : JsonCreationConverter<VOEnclosureObjectTemplate>
    {
        /// <summary>
        /// Returns a new default VOEnclosureObjectTemplate regardless of the arguments.
        /// </summary>
        protected override VOEnclosureObjectTemplate Create(Type objectType, JObject jObject)
        {
            return new VOEnclosureObjectTemplate();
        }

        /// <summary>
        /// Starts with the reader on StartObject; the first Read lands on the first property, and
        /// existingValue and serializer are not consulted.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var voeot = new VOEnclosureObjectTemplate();
            string propname = string.Empty;

            while (reader.Read())
            {
                // A JSON null has no Value and is skipped, leaving that field at its default.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        propname = reader.Value.ToString();
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        switch (propname)
                        {
                            case "id":
                                voeot.id = int.Parse(reader.Value.ToString());
                                break;
                            case "card_id":
                                voeot.card_id = int.Parse(reader.Value.ToString());
                                break;
                            case "game_object_type":
                                voeot.game_object_type = reader.Value.ToString();
                                break;
                            case "bonus":
                                voeot.bonus = int.Parse(reader.Value.ToString());
                                break;
                            case "allowed_enclosure_types":
                                // uint.Parse accepts 0 to 4294967295, so "3000000000" fits here
                                // though it would not fit an int, while "-1" throws.
                                voeot.allowed_enclosure_types = uint.Parse(reader.Value.ToString());
                                break;
                            case "enclosure_object_type":
                                voeot.enclosure_object_type = reader.Value.ToString();
                                break;
                            case "dimension":
                                voeot.dimension = reader.Value.ToString();
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Integers are parsed from their text, so 7 goes through "7"; the string
                        // fields such as dimension have no integer case.
                        switch (propname)
                        {
                            case "id":
                                voeot.id = int.Parse(reader.Value.ToString());
                                break;
                            case "card_id":
                                voeot.card_id = int.Parse(reader.Value.ToString());
                                break;
                            case "bonus":
                                voeot.bonus = int.Parse(reader.Value.ToString());
                                break;
                            case "allowed_enclosure_types":
                                voeot.allowed_enclosure_types = uint.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                }

                // Tested after each token, so the first EndObject ends the loop with the reader
                // left on it.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return voeot;
        }
    }
}
