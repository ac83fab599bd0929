/*
 * Server state of one production slot in a building instance: which conversion it runs, how much,
 * when it completes and whether it is locked. Its unlock price arrives as flat fields and becomes
 * a VOPrice on the first read of Price. GetAcceleratePrice charges extra for finishing early, in
 * steps that grow with the remaining hours.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class VOProductionSlot : IProduction, IProductionSlot
    {
        public int Id { get; set; }

        [JsonProperty("building_instance_id")]
        public int BuildingInstanceId { get; set; }

        [JsonProperty("product_conversion_id")]
        public int? ProductConversionId { get; set; }

        public int Quantity { get; set; }

        [JsonProperty("completion_delta_time")]
        public DeltaTime CompletionTime { get; set; }

        public ProductionSlotType Type { get; set; }

        public bool Locked { get; set; }

        /// <summary> Waiting for server response to be fully unlocked </summary>
        public bool WaitForServer { get; set; }

        [JsonProperty("max_production")]
        public int MaxProduction { get; set; }

        private VOPrice _price;
        public VOPrice Price
        {
            get
            {
                // Built once from the flat fields; later changes to those fields are not reflected
                // unless Price is set again.
                if (_price == null)
                {
                    _price = new VOPrice(price_id, price, currency, min_level, normalized, string.Empty);
                }
                return _price;
            }
            set { _price = value; }
        }

        public int price_id { get; set; }

        public int price { get; set; }

        public Currency currency { get; set; }

        public int min_level { get; set; }

        public int normalized { get; set; }

        public IProductConversion ProductConversion { get; set; }

        public bool MayProduce
        {
            get
            {
                return !Locked;
            }
        }

        public IPrice GetAcceleratePrice(IPrice basePrice)
        {
            // Uses the remaining seconds, or the full conversion duration when no completion time
            // is set, in which case ProductConversion must be set.
            double time = CompletionTime != null ? CompletionTime.GetRemainingSeconds() : ProductConversion.Duration;
            // Rounds up to whole hours, so 5400 s gives 2.
            var hours = (int)Math.Ceiling(time / 60d / 60d);

            // Both constants are static, so they are fetched once for all slots, with -1 marking a
            // value not yet loaded.
            if (_hourCap == -1f)
            {
                _hourCap = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Services.IGameConstants>().GetNumber("finish_production_hour_cap");
            }
            if (_hourCapIncrease == -1f)
            {
                _hourCapIncrease = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Services.IGameConstants>().GetNumber("finish_production_hour_cap_increase");
            }

            // Example: with a cap of 4 and an increase of 10, 2 hours add ceil(0.5) * 10 = 10 to
            // the base price and 5 hours add 20.
            return new VOPrice()
            {
                Currency = basePrice.Currency,
                Price = basePrice.Price + (int)(Math.Ceiling(hours / _hourCap) * _hourCapIncrease)
            };
        }

        private static float _hourCap = -1f;
        private static float _hourCapIncrease = -1f;
    }
}
