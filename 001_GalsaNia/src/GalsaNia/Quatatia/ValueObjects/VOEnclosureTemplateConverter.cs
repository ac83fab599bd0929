/*
 * Builds a VOEnclosureTemplate from one flat JSON object by walking its tokens, remembering each
 * property name and applying the next value. id, card_id, enclosure_types and free_space accept
 * numeric strings or JSON integers; game_object_type and popularity are read from strings. Reading
 * ends at the first EndObject, and anything without a case keeps its default.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Helper;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    public class VOEnclosureTemplateConverter : JsonCreationConverter<VOEnclosureTemplate>
    {
        /// <summary>
        /// Always returns a fresh VOEnclosureTemplate with defaults, ignoring its arguments.
        /// </summary>
        protected override VOEnclosureTemplate Create(Type objectType, JObject jObject)
        {
            return new VOEnclosureTemplate();
        }

        /// <summary>
        /// The reader must be on StartObject, since the first Read moves onto the first property;
        /// existingValue and serializer are not consulted.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var voet = new VOEnclosureTemplate();
            string propname = string.Empty;

            while (reader.Read())
            {
                // Value-less tokens, including JSON null, are skipped, so a null key leaves its
                // field unchanged.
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
                                voet.id = int.Parse(reader.Value.ToString());
                                break;
                            case "card_id":
                                voet.card_id = int.Parse(reader.Value.ToString());
                                break;
                            case "game_object_type":
                                voet.game_object_type = reader.Value.ToString();
                                break;
                            case "enclosure_types":
                                // Unsigned parse: "4294967295" is accepted, while "-1" throws and
                                // ends the read.
                                voet.enclosure_types = uint.Parse(reader.Value.ToString());
                                break;
                            case "free_space":
                                voet.free_space = int.Parse(reader.Value.ToString());
                                break;
                            case "popularity":
                                voet.popularity = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Each integer is parsed from its text, so a value beyond int range, such
                        // as 3000000000 for free_space, throws.
                        switch (propname)
                        {
                            case "id":
                                voet.id = int.Parse(reader.Value.ToString());
                                break;
                            case "card_id":
                                voet.card_id = int.Parse(reader.Value.ToString());
                                break;
                            case "enclosure_types":
                                voet.enclosure_types = uint.Parse(reader.Value.ToString());
                                break;
                            case "free_space":
                                voet.free_space = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                }

                // Checked after each token; the first EndObject ends reading with the reader left
                // on it.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return voet;
        }
    }
}
