/*
 * Builds a VOPark from one flat JSON object by reading tokens in sequence, keeping the last
 * property name and routing the next value by its token type. Strings fill every listed field,
 * including created, parsed as a date, and name; integers fill the numeric fields; a Float token
 * is accepted only for waste. The first EndObject ends reading, and unknown keys, as well as the
 * permission flags, keep their defaults.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Helper;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    public class VOParkConverter : JsonCreationConverter<VOPark>
    {
        /// <summary>
        /// Returns a fresh VOPark with defaults, whatever the arguments.
        /// </summary>
        protected override VOPark Create(Type objectType, JObject jObject)
        {
            return new VOPark();
        }

        /// <summary>
        /// Needs the reader on the object's StartObject token, as the first Read moves onto the
        /// first property; existingValue and serializer are not consulted.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var vop = new VOPark();
            // Last property name read, paired with the value token that comes after it.
            string propname = string.Empty;

            while (reader.Read())
            {
                // Tokens with no Value, including JSON null, are skipped, so a null key leaves its
                // field at its default.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        propname = reader.Value.ToString();
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        // Unknown keys fall through; a string that won't parse as an int, such as
                        // "12.0", throws and ends the read.
                        switch (propname)
                        {
                            case "id":
                                vop.id = int.Parse(reader.Value.ToString());
                                break;
                            case "created":
                                // DateTime.Parse uses the current culture's date rules, and a
                                // string it cannot read throws a FormatException.
                                vop.Created = DateTime.Parse(reader.Value.ToString());
                                break;
                            case "user_id":
                                vop.user_id = int.Parse(reader.Value.ToString());
                                break;
                            case "money":
                                vop.Money = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                vop.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                vop.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_width":
                                vop.cell_width = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_height":
                                vop.cell_height = int.Parse(reader.Value.ToString());
                                break;
                            case "expansions":
                                vop.Expansions = int.Parse(reader.Value.ToString());
                                break;
                            case "waste":
                                // Read as a float, so a fractional waste value is kept.
                                vop.Waste = float.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "is_initialized":
                                vop.is_initialized = int.Parse(reader.Value.ToString());
                                break;
                            case "park_data_version":
                                vop.park_data_version = int.Parse(reader.Value.ToString());
                                break;
                            case "name":
                                // Copied as text without change, so an empty string stays empty.
                                vop.Name = reader.Value.ToString();
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Each integer is parsed from its text, so 3000000000 for money exceeds
                        // int range and throws an OverflowException.
                        switch (propname)
                        {
                            case "id":
                                vop.id = int.Parse(reader.Value.ToString());
                                break;
                            case "user_id":
                                vop.user_id = int.Parse(reader.Value.ToString());
                                break;
                            case "money":
                                vop.Money = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                vop.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                vop.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_width":
                                vop.cell_width = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_height":
                                vop.cell_height = int.Parse(reader.Value.ToString());
                                break;
                            case "expansions":
                                vop.Expansions = int.Parse(reader.Value.ToString());
                                break;
                            case "waste":
                                // Only a whole number gets here. A Float token such as 2.5 is
                                // read in the branch below.
                                vop.Waste = int.Parse(reader.Value.ToString());
                                break;
                            case "is_initialized":
                                vop.is_initialized = int.Parse(reader.Value.ToString());
                                break;
                            case "park_data_version":
                                vop.park_data_version = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Float && propname == "waste")
                    {
                        // The number is narrowed to a single, so 2.5 stays 2.5 while 0.1 becomes
                        // the nearest float value.
                        vop.Waste = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                    }
                }

                // Tested after each token, so reading stops at the first EndObject with the reader
                // on it.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return vop;
        }
    }    
}
