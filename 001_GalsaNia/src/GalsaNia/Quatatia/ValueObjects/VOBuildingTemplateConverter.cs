/*
 * Turns one JSON object into a VOBuildingTemplate by walking the reader token by token rather than
 * binding by attributes. It remembers the last property name and, for each value token, picks a
 * field by that name and the token's type: strings, integers or floats. The same field may be
 * accepted as a quoted string or a bare number, so numeric text from the server parses either way.
 * Reading stops at the first closing brace and returns the filled template; fields never matched
 * keep their defaults.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.ValueObjects
{
	/// <summary>
	/// Represents a converter that handles parsing of JSON data with variable structure.
	/// </summary>
	public class VOBuildingTemplateConverter : JsonCreationConverter<VOBuildingTemplate>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VOBuildingTemplateConverter"/> class.
		/// </summary>
		public VOBuildingTemplateConverter()
		{
		}
		
		/// <summary>
		/// Creates the specified objectType.
		/// </summary>
		/// <returns>Always a new instance of <see cref="VOBuildingTemplate"/></returns>
		/// <param name="objectType">Object type.</param>
		/// <param name="jObject">J object.</param>
		protected override VOBuildingTemplate Create(Type objectType, JObject jObject)
		{
			// Returns an empty template whatever jObject holds; field values are filled only by
			// ReadJson.
			return new VOBuildingTemplate();
		}
		
		/// <summary>
		/// Reads the JSON representation of the object.
		/// </summary>
		/// <returns>The JSON.</returns>
		/// <param name="reader">The <see cref="Newtonsoft.Json.JsonReader"/> to read from.</param>
		/// <param name="objectType">Type of the object.</param>
		/// <param name="existingValue">The existing value of object being read.</param>
		/// <param name="serializer">The calling serializer.</param>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// parse our custom data
			VOBuildingTemplate template = new VOBuildingTemplate();
			
			// Starts empty, so a value token seen before any property name matches no branch and
			// is dropped.
			string property = string.Empty;
			
			// Each pass consumes one token; the loop also ends if the reader runs out of tokens
			// before an EndObject.
			while (reader.Read())
			{
				// Tokens with no value, such as StartObject, EndObject and JSON null, skip all
				// assignment, so a null field keeps its default.
				if (reader.Value != null)
				{
					// The name stays set until the next PropertyName token, so the following value
					// token is matched against it.
					if (reader.TokenType == JsonToken.PropertyName)
					{
						property = reader.Value.ToString();
					}
					
					// Quoted values land here, so "id":"42" gives int.Parse("42") = 42; text that
					// is not a whole number, such as "4.5", throws FormatException.
					if (reader.TokenType == JsonToken.String)
					{
						if (property == "id")
						{
							template.id = int.Parse(reader.Value.ToString());
						}
						else if (property == "card_id")
						{
							template.card_id = int.Parse(reader.Value.ToString());
						}
						else if (property == "game_object_type")
						{
							template.game_object_type = reader.Value.ToString();
						}
						else if (property == "build_duration")
						{
							template.build_duration = int.Parse(reader.Value.ToString());
						}
						else if (property == "income")
						{
							// Parsed with the invariant culture, so the server's "1.5" reads the same
							// where the decimal separator is a comma.
							template.income = float.Parse(reader.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
						}
						else if (property == "max_income")
						{
							template.max_income = int.Parse(reader.Value.ToString());
						}
						else if (property == "building_type")
						{
							// Converts the text through an explicit conversion from string
							// declared on BuildingType.
							template.building_type = (BuildingType)reader.Value.ToString();
						}
						else if (property == "indestructible")
						{
							// Only the exact text "1" gives true; "0", "true" or any other string
							// gives false, and a JSON boolean token reaches no branch at all.
							template.indestructible = reader.Value.ToString() == "1" ? true : false;
						}
						else if (property == "quality_price_factor")
						{
							template.QualityPriceFactor = float.Parse(reader.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
						}
						else if (property == "shelves")
						{
							template.Shelves = int.Parse(reader.Value.ToString());
						}
						else if (property == "max_stock")
						{
							template.MaxStock = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price1_id")
						{
							template.worker_price1_id = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price1_currency")
						{
							template.worker_price1_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						else if (property == "worker_price1_min_level")
						{
							template.worker_price1_min_level = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price1_price")
						{
							template.worker_price1_price = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price2_id")
						{
							template.worker_price2_id = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price2_currency")
						{
							template.worker_price2_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						else if (property == "worker_price2_min_level")
						{
							template.worker_price2_min_level = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price2_price")
						{
							template.worker_price2_price = int.Parse(reader.Value.ToString());
						}
					}
					else if (reader.TokenType == JsonToken.Integer)
					{
						if (property == "id")
						{
							template.id = int.Parse(reader.Value.ToString());
						}
						else if (property == "card_id")
						{
							template.card_id = int.Parse(reader.Value.ToString());
						}
						else if (property == "build_duration")
						{
							template.build_duration = int.Parse(reader.Value.ToString());
						}
						else if (property == "max_income")
						{
							template.max_income = int.Parse(reader.Value.ToString());
						}
						else if (property == "shelves")
						{
							template.Shelves = int.Parse(reader.Value.ToString());
						}
						else if (property == "max_stock")
						{
							template.MaxStock = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price1_id")
						{
							template.worker_price1_id = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price1_currency")
						{
							template.worker_price1_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						else if (property == "worker_price1_min_level")
						{
							template.worker_price1_min_level = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price1_price")
						{
							template.worker_price1_price = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price2_id")
						{
							template.worker_price2_id = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price2_currency")
						{
							template.worker_price2_currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
						}
						else if (property == "worker_price2_min_level")
						{
							template.worker_price2_min_level = int.Parse(reader.Value.ToString());
						}
						else if (property == "worker_price2_price")
						{
							template.worker_price2_price = int.Parse(reader.Value.ToString());
						}
					}
					else if (reader.TokenType == JsonToken.Float)
					{
						if (property == "income")
						{
							template.income = float.Parse(reader.Value.ToString());
						}
						else if (property == "quality_price_factor")
						{
							template.QualityPriceFactor = float.Parse(reader.Value.ToString());
						}
					}
				}
				
				// Checked for every token, so the first EndObject ends reading and the reader
				// stays on that token when the method returns.
				if(reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			
			// 	END OF READ
			
			return template;
		}
	}
}
