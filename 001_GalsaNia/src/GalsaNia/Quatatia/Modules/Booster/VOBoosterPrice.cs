/*
 * Price for a booster quality, read from JSON by a converter that gives null for an array or an
 * empty object and otherwise creates an empty VOBoosterPrice.
 */
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Booster;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Booster
{
    [JsonConverter(typeof (BoosterPriceConverter))]
    public class VOBoosterPrice : VOPrice
    {
        public VOBoosterPrice() : base()
        {
        }

        public VOBoosterPrice(int id, int price, Currency currency, int minLevel, int normalized, string identifier = "") : base(id, price, currency, minLevel, normalized, identifier)
        {
        }

        public BoosterQuality Quality { get; set; }

    }

    public class BoosterPriceConverter : JsonCreationConverter<VOBoosterPrice>
    {
        protected override VOBoosterPrice Create(Type objectType, JObject jObject)
        {
            // An object with any property gives a new price; {} gives null.
            if(jObject.Count > 0)
            {
                return new VOBoosterPrice();
            }

            return null;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Same array handling as the booster card converter, so [] reads as no price.
            if(reader.TokenType == JsonToken.StartArray)
            {
                reader.Read();
                return null;
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
