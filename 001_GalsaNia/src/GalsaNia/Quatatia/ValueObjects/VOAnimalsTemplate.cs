namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Payment;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// An animal's template: its needs, what it produces, how it breeds and where it may live.
    /// A baby's template names its grown-up template in parent_id.
    /// </summary>
    [JsonObject]
    [Serializable]
    public class VOAnimalsTemplate : VOParkObjectTemplate
    {
        public int animal_id { get; set; }

        public int? parent_id { get; set; }

        public uint allowed_enclosure_types { get; set; }

        public int max_roommates { get; set; }

        public int required_space { get; set; }

        public float need_food { get; set; }

        public float need_care { get; set; }

        public float need_food_speedup { get; set; }

        public float need_care_speedup { get; set; }

        public int need_food_xp { get; set; }

        public int need_care_xp { get; set; }

        public float happiness_gain { get; set; }

        public float happiness_decay { get; set; }

        public int product_id { get; set; }

        public int product_quantity { get; set; }

        public int max_productions { get; set; }

        public float breeding_prob { get; set; }

        public int breeding_duration { get; set; }

        public int sell_price { get; set; }

        /// <summary>
        /// The most happiness the animal can have.
        /// </summary>
        [JsonProperty("max_happiness")]
        public float MaxHappiness { get; set; }

        public int? charge_price_id { get; set; }

        public int charge_price { get; set; }

        public Currency charge_currency { get; set; }

        public int charge_min_level { get; set; }

        public int? alt_charge_price_id { get; set; }

        public int alt_charge_price { get; set; }

        public Currency alt_charge_currency { get; set; }

        public int alt_charge_min_level { get; set; }

        /// <summary>
        /// What refilling the enclosure object of this animal costs; null while charge_price_id is unset.
        /// </summary>
        [JsonIgnore]
        public IPrice ChargePrice
        {
            get
            {
                return charge_price_id.HasValue ? new VOPrice(charge_price_id.Value, charge_price, charge_currency, charge_min_level, 0, string.Empty) : null;
            }
        }

        /// <summary>
        /// The other price offered for the refill; null while alt_charge_price_id is unset.
        /// </summary>
        [JsonIgnore]
        public IPrice AltChargePrice
        {
            get
            {
                return alt_charge_price_id.HasValue ? new VOPrice(alt_charge_price_id.Value, alt_charge_price, alt_charge_currency, alt_charge_min_level, 0, string.Empty) : null;
            }
        }
    }
}
