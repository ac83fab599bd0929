/*
 * Serializes BuildingType as its plain type string and reads it back through the implicit string
 * conversion. Unknown names therefore throw, and tokens that are not strings read as null.
 */
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Park
{
	public class BuildingTypeConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(((GalsaNia.Quatatia.Park.BuildingType)value).TypeString);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.String)
			{
				string type = (string)reader.Value;
				// The cast runs the registry lookup and throws InvalidCastException for an
				// unregistered name.
				return (GalsaNia.Quatatia.Park.BuildingType)type;
			}
			return null;
		}

		public override bool CanConvert(Type objectType)
		{
			// Matches BuildingType only, not derived types.
			return typeof(GalsaNia.Quatatia.Park.BuildingType) == objectType;
		}
	}
}
