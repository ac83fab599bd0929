namespace GalsaNia.Quatatia.ValueObjects
{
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
    }
}
