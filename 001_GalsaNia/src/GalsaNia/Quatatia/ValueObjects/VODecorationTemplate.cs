/*
 * Describes a decoration type in the catalogue: its popularity, XP needs and the settings for
 * charging it, which ChargePrice turns into a price object.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Core.Util;
    using GalsaNia.Quatatia.Payment;
    using Newtonsoft.Json;
    using System;

    [JsonObject]
    [Serializable]
    public class VODecorationTemplate : VOParkObjectTemplate
    {
        private VOPrice _chargePrice;

        public int popularity { get; set; }

        public string decoration_type { get; set; }

        public int need_xp { get; set; }

        public int charge_duration { get; set; }

        public int? charge_price_id { get; set; }

        public Currency charge_currency { get; set; }

        public int charge_price { get; set; }

        public int charge_min_level { get; set; }

        public int? charge_xp { get; set; }

        public bool chargeable { get; set; }

        /// <summary>
        /// Built lazily on first read when charge_price_id is set and then cached, so later changes
        /// to the charge fields are not picked up; without an id it returns null and tries again on
        /// each read.
        /// </summary>
        public IPrice ChargePrice
        {
            get
            {
                if (_chargePrice == null)
                {
                    if (charge_price_id.HasValue)
                    {
                        _chargePrice = new VOPrice(charge_price_id.Value, charge_price, charge_currency, charge_min_level, 0, string.Empty);
                    }
                }
                return _chargePrice;
            }
        }
    }
}
