/*
 * Price value built from JSON tokens or a SerializationInfo, holding a currency, a minimum level
 * and an identifier. Benefit, SellPrice and Add convert between currencies using the
 * benefit_factor and sell_price_factor numbers from IGameConstants. Those numbers are fetched
 * through the service locator on each call.
 */
namespace GalsaNia.Quatatia.Payment
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using GalsaNia.Core.Util;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Core.Service;
    using System;
    using System.Runtime.Serialization;

    [Serializable, JsonConverter(typeof(PriceConverter))]
    public class VOPrice : IPrice
    {
        public VOPrice() { }
        public VOPrice(int id, int price, Currency currency, int minLevel = 0, int normalized = 0, string identifier = "")
        {
            Id = id;
            Price = price;
            Currency = currency;
            MinLevel = minLevel;
            Normalized = normalized;
            Identifier = identifier;
        }
        /// <summary>
        /// Reads back, by the same names, the six entries that GetObjectData writes.
        /// </summary>
        public VOPrice(SerializationInfo info, StreamingContext ctxt)
        {
            Id = (int)info.GetValue("Id", typeof(int));
            Price = (int)info.GetValue("Price", typeof(int));
            MinLevel = (int)info.GetValue("MinLevel", typeof(int));
            Normalized = (int)info.GetValue("Normalized", typeof(int));
            Currency = (Currency)(int)info.GetValue("Currency", typeof(Currency));
            Identifier = (string)info.GetValue("Identifier", typeof(string));
        }

        public int Id { get; set; }
        public int Price { get; set; }
        [JsonProperty("min_level")]
        public int MinLevel { get; set; }
        [JsonProperty("normalized")]
        public int Normalized { get; set; }
        public Currency Currency { get; set; }
        public string Identifier { get; set; }

        public int Benefit
        {
            get
            {
                if (this.Currency == Currency.Premium)
                {
                    // Premium prices are scaled by benefit_factor and truncated toward zero: with
                    // a factor of 2.5, a Premium price of 4 gives 10. Any other currency returns
                    // Price unchanged.
                    return (int)(this.Price * GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("benefit_factor"));
                }
                else
                {
                    return this.Price;
                }
            }
        }

        public int SellPrice
        {
            // Benefit times sell_price_factor, truncated: a Benefit of 10 with a factor of 0.5
            // gives 5.
            get { return (int)(this.Benefit * GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("sell_price_factor")); }
        }

        /// <summary>
        /// Write-only alias that puts a price_id value into Id.
        /// </summary>
        public int price_id { set { Id = value; } }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", Id);
            info.AddValue("Price", Price);
            info.AddValue("MinLevel", MinLevel);
            info.AddValue("Normalized", Normalized);
            info.AddValue("Currency", Currency);
            info.AddValue("Identifier", Identifier);
        }

        public static VOPrice FromToken(JToken token)
        {
            var priceModel = new VOPrice();

            // Each key is optional and a missing one leaves the default, so a token without
            // price_id yields Id 0 and IsIdProvided false. Normalized and Identifier are never
            // read here.
            if (token["price_id"] != null)
            {
                priceModel.Id = token["price_id"].Value<int>();
            }

            if (token["price"] != null)
            {
                priceModel.Price = token["price"].Value<int>();
            }

            if (token["min_level"] != null)
            {
                priceModel.MinLevel = token["min_level"].Value<int>();
            }

            if (token["currency"] != null)
            {
                priceModel.Currency = EnumConverter<Currency>.Convert(token["currency"].Value<string>(), true);
            }

            return priceModel;
        }

        public IPrice Clone()
        {
            // New instance holding all six stored values.
            return new VOPrice(Id, Price, Currency, MinLevel, Normalized, Identifier);
        }

        public void Add(IPrice price)
        {
            // With the default currency, the other price's Benefit is added as it is. Otherwise it
            // is divided by benefit_factor and rounded up: a Benefit of 7 with a factor of 2.5
            // adds ceil(2.8) = 3.
            if (this.Currency == default(Currency))
            {
                this.Price += price.Benefit;
            }
            else
            {
                this.Price += (int)Math.Ceiling(price.Benefit / GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("benefit_factor"));
            }
        }

        public IPrice SetPrice(int price)
        {
            // Changes this instance and returns it, not a copy.
            this.Price = price;
            return this;
        }

        /// <summary>
        /// Any Id of 0 or below counts as not provided.
        /// </summary>
        public bool IsIdProvided { get { return this.Id > 0; } }

        public string GetCurrencyLocaKey()
        {
            return "currency_" + this.Currency.ToString().ToLower();
        }
    }
}
