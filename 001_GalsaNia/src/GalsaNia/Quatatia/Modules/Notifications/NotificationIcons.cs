/*
 * Resource names for notification sprites. Views such as PopupDisplayViewModel and
 * StandardBackendNotification pass these names to IconUtils.GetIcon. The one helper maps a payment
 * currency to its icon name.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public static class NotificationIcons
    {
        public const string ERROR = "error";

        public const string ADVISOR_MALE_SMALL = "icon_advisor_male";
        public const string ADVISOR_MALE = "advisor_male";
        public const string ADVISOR_FEMALE_SMALL = "icon_advisor_female";
        public const string ADVISOR_FEMALE = "advisor_female";
        public const string BOOSTER_PACK = "booster";
        public const string BREEDING = "breed_icon";
        public const string HEART = "heart";
        public const string FERTILIZE = "icon_fertilize";
        public const string FERTILIZE_ALL = "icon_fertilize_all";
        public const string HARVEST_ALL = "icon_harvest_all";
        /// <summary>
        /// MESSAGE_SENT has this same value, so both load the same sprite.
        /// </summary>
        public const string FINISH = "icon_checkmark";
        public const string FINISH_ANIMAL = "icon_superfood";
        public const string FRIEND_INVITE = "icon_friend";
        public const string FRIEND_REMOVE = "icon_friend_remove";
        public const string FULL_STAR = "icon_star";
        public const string EMPTY_STAR = "icon_star_empty";
        public const string HALF_STAR_RIGHT = "icon_star_right";
        public const string HALF_STAR_LEFT = "icon_star_left";
        /// <summary>
        /// Five constants share this value, so they all resolve to one sprite.
        /// </summary>
        public const string INSERT_BEES = "market";
        public const string INSERT_FISH = "market";
        public const string INSERT_WOOD = "market";
        public const string START_HUNT = "market";
        public const string START_TRUFFLE_SEEK = "market";
        public const string WISHING_WELL = "icon_wishingwell";
        public const string MESSAGE_SENT = "icon_checkmark";
        public const string MONEY = "icon_currency_default";
        public const string PREMIUM = "icon_currency_premium";
        public const string EXPERIENCE = "icon_experience";
        /// <summary>
        /// Unlike the others, this name includes a folder segment.
        /// </summary>
        public const string RECHARGE = "Pins/pin_icon_fill";
        public const string SUCCESS = "success";
        public const string DEFAULT = "advisor_male_flipped";

        /// <summary>
        /// Same value as ERROR.
        /// </summary>
        public const string WAREHOUSE_SPACE_EXCEEDED = "error";
        public const string EXPAND_PARK = "icon_zoo_expand";
        public const string REMOVE_DEBRIS = "icon_remove_debris";

        /// <summary>
        /// Get a notification icon for a currency
        /// </summary>
        /// <param name="currency">Used currency</param>
        /// <returns>Name of Notification Icons, the money icon if there is no match</returns>
        public static string GetIconForCurrency(Currency currency)
        {
            // Example: Currency.Premium returns "icon_currency_premium"; Currency.Default and any
            // other value return "icon_currency_default".
            switch (currency)
            {
                case Currency.Default:
                    return NotificationIcons.MONEY;
                case Currency.Premium:
                    return NotificationIcons.PREMIUM;
                default:
                    return NotificationIcons.MONEY;
            }
        }
    }
}
