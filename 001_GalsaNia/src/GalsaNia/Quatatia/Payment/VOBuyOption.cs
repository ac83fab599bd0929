/*
 * A price that also carries a buy option id, read from a JSON token.
 */
namespace GalsaNia.Quatatia.Payment
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using GalsaNia.Core.Util;

    public class VOBuyOption : VOPrice
    {
        /// <summary>
        /// Kept separate from Id, which FromToken fills from price_id.
        /// </summary>
        public int buy_option_id;

        public VOBuyOption() { }
        public VOBuyOption(int id, int price, Currency currency, int minLevel, int normalized, string identifier) : base(id, price, currency, minLevel, normalized, identifier) { }

        /// <summary>
        /// Unlike VOPrice.FromToken, every key is read without a presence check, and Normalized is
        /// not read, so it stays 0.
        /// </summary>
        public static VOBuyOption FromToken(JToken token)
        {
            return new VOBuyOption
            {
                Id = token.Value<int>("price_id"),
                Price = token.Value<int>("price"),
                MinLevel = token.Value<int>("min_level"),
                Currency = EnumConverter<Currency>.Convert(token.Value<string>("currency"), true),
                buy_option_id = token.Value<int>("buy_option_id"),
                Identifier = token.Value<string>("identifier"),
            };
        }
    }
}
