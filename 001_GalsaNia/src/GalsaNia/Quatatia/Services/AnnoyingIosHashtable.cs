/*
 * Hashtable subtype that Json.NET reads through its own converter: a JSON object becomes a table
 * of property names mapped to the string form of each value, and any other token is skipped and
 * yields an empty table. The serialization constructor forwards to Hashtable's, so the type can
 * also be restored by runtime serialization.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Services
{
    [Serializable]
    [JsonConverter(typeof(AnnoyingIosHashtableConverter))]
    public class AnnoyingIosHashtable : Hashtable
    {
        public AnnoyingIosHashtable()
        {
        }

        public AnnoyingIosHashtable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    // internat because only used in this file
    internal class AnnoyingIosHashtableConverter : JsonCreationConverter<AnnoyingIosHashtable>
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                // skip the faulty tree
                // Moves the reader to the last token of the faulty value so the enclosing parse
                // can go on.
                reader.Skip();

                return new AnnoyingIosHashtable();
            }
            // JObject.Load reads the whole object, leaving the reader on its closing token.
            var jObject = JObject.Load(reader);
            var target = Create(objectType, jObject);
            return target;
        }

        protected override AnnoyingIosHashtable Create(Type objectType, JObject jObject)
        {
            var r = new AnnoyingIosHashtable();
            if (jObject.Count == 0)
            {
                return r;
            }
            foreach (var token in jObject.Properties())
            {
                // Values are kept as JToken.ToString output: a string value gives its raw text,
                // the number 3 gives "3", and a nested object gives its JSON text.
                r.Add(token.Name, token.Value.ToString());
            }

            return r;
        }
    }
}
