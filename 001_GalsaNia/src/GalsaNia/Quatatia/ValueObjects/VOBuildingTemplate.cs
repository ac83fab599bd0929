namespace GalsaNia.Quatatia.ValueObjects
{
    using GalsaNia.Quatatia.Modules.Upgrades;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Payment;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// A building's template: its category, construction time, income and the prices of its two
    /// worker slots. PossibleUpgrades is linked after loading from the upgrade templates.
    /// </summary>
    [JsonConverter(typeof(VOBuildingTemplateConverter))]
    [JsonObject]
    [Serializable]
    public class VOBuildingTemplate : VOParkObjectTemplate
    {
        public BuildingType building_type { get; set; }

        public int build_duration { get; set; }

        public float income { get; set; }

        public int max_income { get; set; }

        public bool indestructible { get; set; }

        public float QualityPriceFactor { get; set; }

        public int Shelves { get; set; }

        public int MaxStock { get; set; }

        public int worker_price1_id { get; set; }

        public Currency worker_price1_currency { get; set; }

        public int worker_price1_min_level { get; set; }

        public int worker_price1_price { get; set; }

        public int worker_price2_id { get; set; }

        public Currency worker_price2_currency { get; set; }

        public int worker_price2_min_level { get; set; }

        public int worker_price2_price { get; set; }

        /// <summary>
        /// The price of the first premium worker slot, built from the worker_price1 fields.
        /// </summary>
        public IPrice WorkerPrice1
        {
            get { return new VOPrice(worker_price1_id, worker_price1_price, worker_price1_currency, worker_price1_min_level); }
        }

        /// <summary>
        /// The price of the second premium worker slot, built from the worker_price2 fields.
        /// </summary>
        public IPrice WorkerPrice2
        {
            get { return new VOPrice(worker_price2_id, worker_price2_price, worker_price2_currency, worker_price2_min_level); }
        }

        public VOUpgradeTemplate[] PossibleUpgrades { get; set; }
    }
}
