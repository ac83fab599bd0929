/*
 * Contract for a per-currency balance that can be read, overwritten and checked against a price,
 * with an option to prompt the player when funds fall short.
 */
namespace GalsaNia.Quatatia.Payment
{
    public interface IBalance
    {
        int GetBalance(Currency currency);
        void UpdateBalance(Currency currency, int newAmount);
        bool IsSufficient(Currency currency, int amount);
        bool IsSufficient(IPrice price);
        bool IsSufficientCheckWithPopup(Currency currency, int amount);
        bool IsSufficientCheckWithPopup(IPrice price);
    }
}
