using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park
{
	/// <summary>
	/// The gender of an animal; each gender exists once and is read from and written to JSON as
	/// its type string.
	/// </summary>
	[Serializable]
	[JsonConverter(typeof(AnimalGenderConverter))]
	public class AnimalGender
	{
		private static Dictionary<string, AnimalGender> _genders = new Dictionary<string, AnimalGender>();

		public static readonly AnimalGender MALE = Add("male");

		public static readonly AnimalGender FEMALE = Add("female");

		public string TypeString { get; private set; }

		private AnimalGender(string type)
		{
			TypeString = type;
		}

		private static AnimalGender Add(string type)
		{
			AnimalGender gender = new AnimalGender(type);
			_genders.Add(type, gender);
			return gender;
		}

		/// <summary>
		/// Null for an unknown type string.
		/// </summary>
		public static AnimalGender Get(string type)
		{
			AnimalGender gender;
			return type != null && _genders.TryGetValue(type.ToLower(), out gender) ? gender : null;
		}

		public override string ToString()
		{
			return TypeString;
		}
	}

	public class AnimalGenderConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(((AnimalGender)value).TypeString);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return reader.TokenType == JsonToken.String ? AnimalGender.Get((string)reader.Value) : null;
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(AnimalGender) == objectType;
		}
	}
}
