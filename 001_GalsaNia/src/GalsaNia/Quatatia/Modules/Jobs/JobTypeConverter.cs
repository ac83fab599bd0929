/*
 * A Newtonsoft converter that writes a JobType as its id string and reads it back through
 * JobType's explicit cast, so an unknown id throws InvalidCastException during reading.
 */
using System;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class JobTypeConverter: JsonConverter
	{
		#region implemented abstract members of JsonConverter
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(((JobType)value).ToString());
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Any token that is not a string, such as a JSON null, reads as null.
			if(reader.TokenType == JsonToken.String)
			{
				var s = (string)reader.Value;
				return (JobType)s;
			}
			else
				return null;
		}
		
		public override bool CanConvert(Type objectType)
		{
			return typeof(JobType) == objectType;
		}
		#endregion
	}
}
