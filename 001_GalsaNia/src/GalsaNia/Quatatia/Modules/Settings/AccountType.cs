/*
 * Account kinds; Default is 0, so an unset AccountType reads as Default.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public enum AccountType
    {
        Default = 0,
        Portal = 1,
    }
}
