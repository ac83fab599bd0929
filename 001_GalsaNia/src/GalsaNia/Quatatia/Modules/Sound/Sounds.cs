/*
 * Holds the clip names passed to the sound manager; each value must match the resource name the
 * repository is keyed by.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Sound
{
    /// <summary>
    /// There is no access modifier, so the class is internal and visible only inside its own
    /// assembly.
    /// </summary>
    class Sounds
    {
        public const String ACCELERATE_BUILDING = "accelerate_building";
        public const String PLACE_BUILDING = "place_building";
        public const String CLICK = "click01"; 
        public const String OK = "button_ok";
        public const String COLLECT_MONEY = "collect_money";

        public const String CARD_TURN = "turn_card";
        public const String CARDS_PLACE = "place_cards";
        public const String HANDLE_WATER = "handle_water";
        public const String PLACE_PLANT = "place_plant";
        public const String FINISH_ANIMAL = "animal_finished";
        public const String COLLECT_RESOURCES = "collect_resource";
        public const String REMOVE_DEBRIS = "remove_debris";
        public const String FINISH_BUILDING = "finish";
        public const String LEVEL_UP = "levelup";
        public const String CARD_SWIPE = "card_swipe";
        public const String CARD_SHUFFLE = "card_shuffle";

        public const String REMOVE_WASTE = "fegen_sound";

        public const String HANDLE_TOILET = "klospuelung_sound";

        public const String EMPTY_DUSTBIN = "muelleimer_sound";

        /// <summary>
        /// This has the same value as PLACE_PLANT, so harvesting and placing a plant play the same
        /// clip.
        /// </summary>
        public const String HARVEST_PLANT = "place_plant";

        public const String COLLECT_BUILDING = "collect_building";

        public const string FANFARE = "fanfare";
    }
}
