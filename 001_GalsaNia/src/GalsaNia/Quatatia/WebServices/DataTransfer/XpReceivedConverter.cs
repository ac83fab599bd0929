/*
 * Reads ReceivedXp JSON, returning null when the server sends an integer 0 or null, and otherwise
 * deferring to the base creation converter, with Create supplying a new empty ReceivedXp.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.WebServices.DataTransfer {
    public class XpReceivedConverter : Helper.JsonCreationConverter<GalsaNia.Quatatia.User.ReceivedXp>
    {
        protected override GalsaNia.Quatatia.User.ReceivedXp Create(Type objectType, JObject jObject)
        {
            return new User.ReceivedXp();
        }

		// Special zero exception
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
				// Integer tokens come through as long; non-zero integers still fall through to the
				// base converter.
				if (reader.TokenType == JsonToken.Integer && reader.Value is long) {
					var longVal = (long)reader.Value;
					if (longVal == 0)
						return null;
				}
				if (reader.TokenType == JsonToken.Null)
					return null;
				return base.ReadJson (reader, objectType, existingValue, serializer);
		}
    }
}
