/*
 * Reads a debris template from JSON one token at a time instead of mapping by reflection. It
 * accepts each known field as either a quoted string or a bare integer. Currency fields go through
 * EnumConverter, and all other numeric fields go through int.Parse. Unknown properties and value
 * tokens of other kinds are ignored. The whole result rests on remembering the last property name
 * seen and applying it to the value token that follows.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using System;
using GalsaNia.Assets.Park.Debris;

namespace GalsaNia.Assets.Park.Debris
{
	public class VODebrisTemplateConverter : JsonCreationConverter<VODebrisTemplate>
	{
		protected override VODebrisTemplate Create(Type objectType, JObject jObject)
		{
			return new VODebrisTemplate();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			VODebrisTemplate result = new VODebrisTemplate();
			// The most recent property name, which decides which field the next value token fills.
			string value = string.Empty;
			// Json.NET calls ReadJson with the reader on the object's StartObject, so the first
			// Read moves to the first property.
			while (reader.Read())
			{
				// Null tokens have no Value and are skipped, so a JSON null leaves the field at
				// its default.
				if (reader.Value != null)
				{
					if (reader.TokenType == JsonToken.PropertyName)
					{
						value = reader.Value.ToString();
					}
					// For {"id":"5","price":100}, id is filled here from "5" and price in the
					// integer branch from 100, so both give the same result.
					if (reader.TokenType == JsonToken.String)
					{
						if (value == "id")
						{
							// int.Parse throws FormatException on text that is not a whole number,
							// such as "5.5".
							result.id = int.Parse(reader.Value.ToString());
						}
						if (value == "clean_duration")
						{
							result.clean_duration = int.Parse(reader.Value.ToString());
						}
						if (value == "cell_width")
						{
							result.cell_width = int.Parse(reader.Value.ToString());
						}
						if (value == "cell_height")
						{
							result.cell_height = int.Parse(reader.Value.ToString());
						}
						if (value == "game_object_type")
						{
							result.game_object_type = reader.Value.ToString();
						}
						if (value == "price_id")
						{
							result.price_id = int.Parse(reader.Value.ToString());
						}
						if (value == "alt_price_id")
						{
							result.alt_price_id = int.Parse(reader.Value.ToString());
						}
						if (value == "clean_xp")
						{
							result.clean_xp = int.Parse(reader.Value.ToString());
						}
						if (value == "currency")
						{
							// Both currency fields are converted from their text form, so an
							// integer token is passed as its digit string.
							result.currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						if (value == "price")
						{
							result.price = int.Parse(reader.Value.ToString());
						}
						if (value == "min_level")
						{
							result.min_level = int.Parse(reader.Value.ToString());
						}
						if (value == "alt_currency")
						{
							result.alt_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						if (value == "alt_price")
						{
							result.alt_price = int.Parse(reader.Value.ToString());
						}
						if (value == "alt_min_level")
						{
							result.alt_min_level = int.Parse(reader.Value.ToString());
						}
					}
					else if (reader.TokenType == JsonToken.Integer)
					{
						// An integer token arrives as a long, so a value outside the int range
						// makes int.Parse throw OverflowException.
						if (value == "id")
						{
							result.id = int.Parse(reader.Value.ToString());
						}
						if (value == "clean_duration")
						{
							result.clean_duration = int.Parse(reader.Value.ToString());
						}
						if (value == "cell_width")
						{
							result.cell_width = int.Parse(reader.Value.ToString());
						}
						if (value == "cell_height")
						{
							result.cell_height = int.Parse(reader.Value.ToString());
						}
						if (value == "game_object_type")
						{
							// An integer game_object_type is stored as its digit string.
							result.game_object_type = reader.Value.ToString();
						}
						if (value == "price_id")
						{
							result.price_id = int.Parse(reader.Value.ToString());
						}
						if (value == "alt_price_id")
						{
							result.alt_price_id = int.Parse(reader.Value.ToString());
						}
						if (value == "clean_xp")
						{
							result.clean_xp = int.Parse(reader.Value.ToString());
						}
						if (value == "currency")
						{
							result.currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						if (value == "price")
						{
							result.price = int.Parse(reader.Value.ToString());
						}
						if (value == "min_level")
						{
							result.min_level = int.Parse(reader.Value.ToString());
						}
						if (value == "alt_currency")
						{
							result.alt_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						if (value == "alt_price")
						{
							result.alt_price = int.Parse(reader.Value.ToString());
						}
						if (value == "alt_min_level")
						{
							result.alt_min_level = int.Parse(reader.Value.ToString());
						}
					}
				}
				// Stops at the first EndObject token. A nested object inside the template would
				// therefore end the read early.
				if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return result;
		}
	}
}
