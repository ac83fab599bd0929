/*
 * Converts between JSON and DeltaTime for the converter attribute on that class. It writes the
 * remaining whole seconds and reads an integer or a numeric string back as a DeltaTime that many
 * seconds after the shared now snapshot.
 */
using System;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Converts a number of seconds into a DeltaTime object
    /// </summary>
    public class DeltaTimeConverter : JsonConverter
    {
        public DeltaTimeConverter() { }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DeltaTime)value).ToInt());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A string that does not parse as an int, or any other token type such as null or a
            // float, gives null.
            if (reader.TokenType == JsonToken.String)
            {
                int seconds = 0;
                string str = ((string)reader.Value);
                bool result = int.TryParse(str, out seconds);
                if (result)
                {
                    return new DeltaTime(seconds);
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                // Integer tokens outside the int range make int.Parse throw an OverflowException.
                return new DeltaTime(int.Parse(reader.Value.ToString()));
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(DeltaTime) == objectType;
        }
    }
}
