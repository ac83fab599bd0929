/*
 * Json.NET converter for Balance. Create ignores the JSON object and returns a Balance that starts
 * at zero for both currencies, while an array value is not converted and yields null.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Payment
{
	public class BalanceConverter : JsonCreationConverter<Balance>
	{
		protected override Balance Create(Type objectType, JObject jObject)
		{
			return new Balance();
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			//Don't step into the array, just go on.
			if (reader.TokenType == JsonToken.StartArray)
			{
				// The reader moves one token past the array start before null is returned.
				reader.Read();
				return null;
			}
			return base.ReadJson(reader, objectType, existingValue, serializer);
		}
	}
}
