/*
 * Currencies: Default at 0 and Premium at 1, so an unset value reads as Default.
 */
namespace GalsaNia.Quatatia.Payment
{
    public enum Currency
    {
        Default = 0,
        Premium = 1
    }
}
