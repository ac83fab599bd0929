/*
 * Newtonsoft converter for ProgressEntry that returns null for a JSON null token and otherwise
 * lets the base class fill a new ProgressEntry.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ProgressListConverter : JsonCreationConverter<ProgressEntry>
    {
        protected override ProgressEntry Create(Type objectType, JObject jObject)
        {
            // The JObject is not inspected, so every entry becomes a plain ProgressEntry.
            return new ProgressEntry();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
