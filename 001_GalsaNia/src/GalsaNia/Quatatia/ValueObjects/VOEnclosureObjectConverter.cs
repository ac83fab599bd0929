/*
 * Builds a VOEnclosureObject from one flat JSON object, walking tokens in order instead of loading
 * them into a JObject. Each property name is kept until the next value token, whose type picks a
 * switch: strings and integers cover the same eleven keys, with integers parsed through their
 * text, and Boolean tokens cover flipped. The nullable charged_until_delta and ChargedAnimalId are
 * set only when a value is present, so a JSON null leaves them null. The first EndObject ends
 * reading.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Park;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics.CodeAnalysis;
    public class VOEnclosureObjectConverter : JsonCreationConverter<VOEnclosureObject>
    {
        /// <summary>
        /// Returns a new VOEnclosureObject with defaults, ignoring both arguments.
        /// </summary>
        protected override VOEnclosureObject Create(Type objectType, JObject jObject)
        {
            return new VOEnclosureObject();
        }

        /// <summary>
        /// Requires the reader on the object's StartObject token, since the first Read moves to the
        /// first property name; existingValue and serializer are not consulted.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var voeo = new VOEnclosureObject();
            // Last property name seen, paired with the value token that follows it.
            string propname = string.Empty;

            while (reader.Read())
            {
                // JSON null and structural tokens have no Value and are skipped, which is what
                // keeps charged_until_delta and ChargedAnimalId null when their key is null.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        propname = reader.Value.ToString();
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        // Unknown keys fall through; a string that is not a whole number in int
                        // range, such as "7x", makes int.Parse throw and ends the read.
                        switch (propname)
                        {
                            case "id":
                                voeo.id = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                voeo.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                voeo.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "flipped":
                                // Only "1" gives true; every other string gives false.
                                voeo.flipped = reader.Value.ToString() == "1";
                                break;
                            case "enclosure_instance_id":
                                voeo.EnclosureInstanceId = int.Parse(reader.Value.ToString());
                                break;
                            case "charged_until_delta":
                                // A value such as "120" becomes new DeltaTime(120).
                                voeo.charged_until_delta = reader.Value != null ? new DeltaTime(int.Parse(reader.Value.ToString())) : null;
                                break;
                            case "charged_premium":
                                voeo.ChargedPremium = int.Parse(reader.Value.ToString());
                                break;
                            case "charged_animal_id":
                                // A value such as "42" yields 42 in the nullable id.
                                voeo.ChargedAnimalId = reader.Value != null ? int.Parse(reader.Value.ToString()) : null;
                                break;
                            case "current_bonus":
                                voeo.CurrentBonus = int.Parse(reader.Value.ToString());
                                break;
                            case "stage":
                                voeo.Stage = int.Parse(reader.Value.ToString());
                                break;
                            case "enclosure_object_id":
                                voeo.enclosure_object_id = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Each integer goes through its text and int.Parse, so a number above
                        // int.MaxValue, such as 3000000000, throws an OverflowException.
                        switch (propname)
                        {
                            case "id":
                                voeo.id = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_x":
                                voeo.cell_x = int.Parse(reader.Value.ToString());
                                break;
                            case "cell_y":
                                voeo.cell_y = int.Parse(reader.Value.ToString());
                                break;
                            case "enclosure_instance_id":
                                voeo.EnclosureInstanceId = int.Parse(reader.Value.ToString());
                                break;
                            case "charged_until_delta":
                                voeo.charged_until_delta = reader.Value != null ? new DeltaTime(int.Parse(reader.Value.ToString())) : null;
                                break;
                            case "charged_premium":
                                voeo.ChargedPremium = int.Parse(reader.Value.ToString());
                                break;
                            case "charged_animal_id":
                                voeo.ChargedAnimalId = reader.Value != null ? int.Parse(reader.Value.ToString()) : null;
                                break;
                            case "current_bonus":
                                voeo.CurrentBonus = int.Parse(reader.Value.ToString());
                                break;
                            case "stage":
                                voeo.Stage = int.Parse(reader.Value.ToString());
                                break;
                            case "enclosure_object_id":
                                voeo.enclosure_object_id = int.Parse(reader.Value.ToString());
                                break;
                            case "flipped":
                                // Compares the number's text with "1", so 1 gives true and 0 gives
                                // false.
                                voeo.flipped = reader.Value.ToString() == "1";
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        switch (propname)
                        {
                            case "flipped":
                                // bool.Parse reads the "True"/"False" text of the JSON boolean.
                                voeo.flipped = bool.Parse(reader.Value.ToString());
                                break;
                            case "charged_premium":
                                voeo.ChargedPremium = int.Parse(reader.Value.ToString());
                                break;
                        }
                    }
                }

                // Checked after each token, so reading ends at the first EndObject, leaving the
                // reader on it.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return voeo;
        }
    }
}
