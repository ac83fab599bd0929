
/*
 * Holds an IBalance, takes IBalanceChange updates and can refresh the balance.
 */
namespace GalsaNia.Quatatia.Payment
{
    public interface IBalanceProvider
    {
        IBalance Balance { get; set; }

        void UpdateBalance(IBalanceChange change);
        void RefreshBalance();
    }
}
