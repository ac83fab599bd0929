/*
 * Name strings for reward icons: three booster tiers, random card, friends gift, both currencies
 * and experience. Unlike PinIcons, the values have no folder prefix.
 */
namespace GalsaNia.Quatatia.Modules.Rewards
{
    public static class RewardIcons
    {
        public const string BOOSTER_BRONZE = "booster_bronze";
        public const string BOOSTER_SILVER = "booster_silber";
        public const string BOOSTER_GOLD = "booster_gold";
        public const string RANDOM_CARD = "card_back";
        public const string FRIENDS_PRESENT = "friends_giftbox";
        public const string MONEY = "icon_currency_default";
        public const string PREMIUM = "icon_currency_premium";
        public const string XP = "icon_experience_big";
    }
}
