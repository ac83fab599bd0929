/*
 * Park-level record, read via VOParkConverter: grid size, creation time, owner, money, expansion
 * count, waste, data version, name and permission flags, plus fixed layout constants.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using Newtonsoft.Json;
    using System;

    [JsonConverter(typeof(VOParkConverter))]
    public class VOPark : VOParkObject
    {
        /// <summary>
        /// Compile-time constants: their values are copied into each assembly that uses them when
        /// that assembly is built, so changing one needs those callers rebuilt.
        /// </summary>
        public const int PARK_SEAM_SIZE = 10;
        public const int PARK_BASE_X = 50;
        public const int PARK_BASE_Y = 50;
        public const int PARK_BASE_WIDTH = 20;
        public const int PARK_BASE_HEIGHT = 20;
        public const int PARK_EXPANSION_SIZE = 8;
        public const int MAX_EXPANSION_COUNT_SW = 13;
        public const int MAX_EXPANSION_COUNT_SE = 12;

        public int cell_width { get; set; }

        public int cell_height { get; set; }

        public DateTime Created { get; set; }

        public int user_id { get; set; }

        public int Money { get; set; }

        public int Expansions { get; set; }

        /// <summary>
        /// Waste is a float; the converter reads it from a string, a whole number or a
        /// fractional number.
        /// </summary>
        public float Waste { get; set; }

        /// <summary>
        /// Held as an int, not a bool; the converter copies whatever integer the JSON holds.
        /// </summary>
        public int is_initialized { get; set; }

        public int park_data_version { get; set; }

        public string Name { get; set; }

        public bool CanAdminister { get; set; }

        public bool CanBreed { get; set; }

        public bool CanTrade { get; set; }
    }
}
