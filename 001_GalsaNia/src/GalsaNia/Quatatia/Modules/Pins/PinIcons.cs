/*
 * Resource path strings for pin icon images, each under the Pins/ folder. The class has no logic,
 * so a value matters only where other code loads it.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
    public static class PinIcons
    {
        /// <summary>
        /// These are const, so C# copies each value into calling code at compile time, and changing
        /// one needs dependent assemblies rebuilt.
        /// </summary>
        public const string FINISH = "Pins/pin_icon_finish";
        public const string COLLECT = "Pins/pin_icon_fetch_wares";
        public const string TIME = "Pins/pin_icon_buff";
        public const string HEARTS = "Pins/pin_breeded";
        public const string WATER = "Pins/pin_icon_water_plants";
        public const string EMPTY = "Pins/pin_icon_moon";
        public const string HALF_EMPTY = "Pins/pin_icon_shop_half_empty";
        public const string FEED = "Pins/pin_icon_feed";
        public const string CARE = "Pins/pin_icon_care";
        public const string MONEY = "Pins/pin_icon_get_money";
        public const string SELL = "Pins/pin_icon_sell";
        public const string REFILL = "Pins/pin_icon_fill";
        public const string PIN_BASE_ENCLOSURE_OBJECT = "Pins/pin_base_enclosure_object";
    }
}
