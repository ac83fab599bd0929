/*
 * Ranks popup kinds by explicit integer values, from PRIORITY_ERROR at 100 down to
 * PRIORITY_EMAIL_REMINDER at 0.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
    public enum PopupPriority
    {
        PRIORITY_ERROR = 100,
        PRIORITY_USER_INTERACTION = 80,
        /// <summary>
        /// The values have gaps, such as 7 and 19 to 79, so a new kind can take one of them without
        /// renumbering the others.
        /// </summary>
        PRIORITY_MODAL_TEXT = 18,
        PRIORITY_EXTERNAL = 17,
        PRIORITY_EXTERNAL_TEXT = 16,
        PRIORITY_INACTIVITY_GIFT = 15,
        PRIORITY_SEASON_EVENT = 14,
        PRIORITY_GUILD = 13,
        PRIORITY_FRIENDS = 12,
        PRIORITY_STAR_CARD = 11,
        PRIORITY_BREEDING = 10,
        PRIORITY_BREEDING_TASK = 9,
        PRIORITY_ACHIEVEMENTS = 8,
        PRIORITY_TASKS = 6,
        PRIORITY_LEVELUP_CARDSELECT = 5,
        PRIORITY_LEVELUP = 4,
        PRIORITY_NEW_TASKS = 3,
        PRIORITY_EMPLOYEES = 2,
        PRIORITY_BUFFS = 1,
        PRIORITY_EMAIL_REMINDER = 0
    }
}
