/*
 * Reads and sets an integer balance change per Currency.
 */
namespace GalsaNia.Quatatia.Payment
{
    public interface IBalanceChange
    {
        int GetBalanceChange(Currency currency);
        void UpdateBalanceChange(Currency currency, int newAmount);
    }
}
