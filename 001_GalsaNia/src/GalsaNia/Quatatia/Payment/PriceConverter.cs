/*
 * Reads VOPrice values through JsonCreationConverter, returning null for an empty object or an
 * array.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
	public class PriceConverter : JsonCreationConverter<VOPrice>
    {
		/// <summary>
		/// Count is the number of properties, so {} yields null and any other object yields a new
		/// VOPrice.
		/// </summary>
		protected override VOPrice Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			if (jObject.Count > 0)
			{
				return new VOPrice();
			}
			else
			{
				return null;
			}
		}

		private bool FieldExists(string fieldName, JObject jObject)
		{
			JToken Value = jObject["value"];
			if (!(Value is JObject))
				return false;
			return Value[fieldName] != null;
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// For an empty array, one Read leaves the reader on the closing bracket before null is
			// returned.
			if (reader.TokenType == JsonToken.StartArray)
			{
				reader.Read();
				return null;
			}
			return base.ReadJson(reader, objectType, existingValue, serializer);
		}
    }
}
