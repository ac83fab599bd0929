/*
 * Donation categories with explicit values 0 to 3.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
    public enum WishingDonationType
    {
        Buildings = 0,
        Animals = 1,
        Plants = 2,
        Xp = 3
    }
}
