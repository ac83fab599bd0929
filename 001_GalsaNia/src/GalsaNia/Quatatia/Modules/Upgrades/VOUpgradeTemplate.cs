/*
 * Upgrade template read from JSON, where min_level maps to MinLevel. It names the building
 * template and stage it belongs to, plus its duration, XP, amount and type, and the type decides
 * which applier handles it. Price is built on first read from price_Id, price, Currency, MinLevel
 * and normalized, then cached, so later changes to those fields do not alter it.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    [JsonObject]
    [Serializable]
    public class VOUpgradeTemplate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Stage { get; set; }
        public int price_Id { get; set; }
        public TimeSpan Upgrade_Duration { get; set; }
        public string Layer_Name { get; set; }
        public int Upgrade_Xp { get; set; }
        public int Building_id { get; set; }
        public int Upgrade_Amount { get; set; }
        public int normalized { get; set; }
        public Currency Currency { get; set; }
        public int price { get; set; }
        [JsonProperty("min_level")]
        public int MinLevel { get; set; }
        public UpgradeType Type { get; set; }

        public enum UpgradeType
        {
            Slot,
            Worker,
            Warehouse,
            Maximum,
            Employees,
            Popularity
        }

        private IPrice _price;
        public IPrice Price
        {
            get
            {
                if (_price == null)
                {
                    // The final argument is an empty string.
                    _price = new VOPrice(price_Id, price, Currency, MinLevel, normalized, string.Empty);
                }

                return _price;
            }
        }
    }
}
