/*
 * Builds a VOEnclosure from one flat JSON object by reading tokens in sequence, remembering each
 * property name and applying the value that follows it. Ids, cell position, enclosure id and
 * attachment count are accepted as numeric strings or JSON integers; flipped accepts "1", 1 or a
 * JSON boolean. Reading ends at the first EndObject, and unknown keys, as well as fields such as
 * game_object_data that no case sets, keep their defaults.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Helper;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class VOEnclosureConverter : JsonCreationConverter<VOEnclosure>
    {
        /// <summary>
        /// Always returns a fresh VOEnclosure with defaults, whatever the arguments.
        /// </summary>
        protected override VOEnclosure Create(Type objectType, JObject jObject)
        {
            return new VOEnclosure();
        }

        /// <summary>
        /// The reader must be on the StartObject token, since the first Read steps onto the first
        /// property; existingValue and serializer are not consulted.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var voe = new VOEnclosure();
            string propname = string.Empty;

            while (reader.Read())
            {
                // Tokens without a value, including JSON null, are skipped, so a null field keeps
                // its default.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        propname = reader.Value.ToString();
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        // A string outside int range or with other characters, such as "1.5",
                        // makes int.Parse throw and stops the whole read.
                        switch (propname)
                        {
                            case "id":
                                voe.id = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                voe.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                voe.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "flipped":
                                // Only "1" is true; "0", "true" and every other string are false.
                                voe.flipped = reader.Value.ToString() == "1";
                                break;
                            case "enclosure_id":
                                voe.enclosure_id = int.Parse(reader.Value.ToString());
                                break;
                            case "attachement_count":
                                voe.attachement_count = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        switch (propname)
                        {
                            case "id":
                                voe.id = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                voe.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                voe.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "flipped":
                                // The integer's text is compared, so 1 gives true and 0 or 2 give
                                // false.
                                voe.flipped = reader.Value.ToString() == "1";
                                break;
                            case "enclosure_id":
                                voe.enclosure_id = int.Parse(reader.Value.ToString());
                                break;
                            case "attachement_count":
                                voe.attachement_count = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        if (propname == "flipped")
                        {
                            voe.flipped = bool.Parse(reader.Value.ToString());
                        }
                    }
                }

                // Tested after each token, so the first EndObject met ends reading with the reader
                // left on it.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return voe;
        }
    }
}
