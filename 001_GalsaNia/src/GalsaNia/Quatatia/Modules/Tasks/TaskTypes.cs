/*
 * Task type keys as lowercase string constants. The class holds no logic, so a value only matters
 * where other code compares task strings with it. Because they are const, each value is copied
 * into calling code at compile time, and changing one needs every dependent assembly rebuilt.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public static class TaskTypes
    {
        /// <summary>
        /// Build keys for plain, on farm, new, by type, by card and specific. Each value is its
        /// constant name lowercased with the underscores dropped.
        /// </summary>
        public const string BUILD = "build";
        public const string BUILD_ON_FARM = "buildonfarm";
        public const string BUILD_NEW = "buildnew";
        public const string BUILD_TYPE = "buildtype";
        public const string BUILD_CARD = "buildcard";
        public const string BUILD_SPECIFIC = "buildspecific";
        public const string FINISH_TYPE = "finishtype";
        public const string FINISH_SPECIFIC = "finishspecific";
        public const string BUILD_NEW_TYPE = "buildnewtype";
        public const string ANIMALS_IN_ENCLOSURE = "animalsinenclosure";
        public const string BREED = "breed";
        public const string BREED_SPECIFIC = "breedspecific";
        public const string BREED_SPECIFIC_LEVEL = "breedspecificlevel";
        public const string PRODUCE = "produce";
        public const string PRODUCE_DIVERSITY = "producediversity";
        public const string PRODUCE_SPECIFIC = "producespecific";
        public const string UPGRADED = "upgraded";
        public const string UPGRADE_TYPE = "upgradetype";
        public const string UPGRADED_GENERAL = "upgradedgeneral";
        /// <summary>
        /// These two values keep an underscore and share the sellspecific prefix, unlike
        /// ANIMAL_SOLD at the end.
        /// </summary>
        public const string ANIMAL_SOLD_SPECIFIC = "sellspecific_animal";
        public const string PRODUCT_SOLD_SPECIFIC = "sellspecific_product";
        public const string CLEAN = "clean";
        public const string ENTERTAIN = "entertain";
        public const string FEED = "feed";
        /// <summary>
        /// From here several names differ from their values, such as PRODUCTIONS_COLLECT as collect
        /// and EXPAND_ZOO as expand, so search by value when tracing a key.
        /// </summary>
        public const string PRODUCTIONS_COLLECT = "collect";
        public const string COLLECT_PARK = "collect_park";
        public const string EXPAND_ZOO = "expand";
        public const string INVITE_FRIEND = "friendinvite";
        public const string COLLECT_FRIEND_STAR = "friendstar";
        public const string WATER = "water";
        public const string PLAY_IN_ROW = "playedinrow";
        public const string TRADE = "trade";
        public const string PICKUP_TRASH = "trash";
        public const string VISITORS_AT_ONCE = "visitorsonce";
        public const string VISITORS_TOTAL = "visitorstotal";
        public const string ACCEL_BUILDING = "accel";
        public const string EMPTY_TRASHCAN = "emptycans";
        public const string EMPTY_OR_PICK_TRASH = "removetrash";
        public const string EXPAND_ENCLOSURE = "expandenclosures";
        public const string HARVEST = "harvest";
        public const string BOOST_ANIMAL = "animal_instant_finish";
        public const string HIRED = "hired";
        public const string HIRED_APPRENTICE = "hiredapprentice";
        public const string HIRED_EXPERT = "hiredexpert";
        /// <summary>
        /// Values must stay distinct, because two constants with one value could not be told apart
        /// by string comparison.
        /// </summary>
        public const string ANIMAL_SOLD = "sellanimal";
    }
}
