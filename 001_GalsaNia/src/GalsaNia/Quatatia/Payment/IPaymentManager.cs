/*
 * Payment contract: exposes the PaymentService, checks for and returns buy options by identifier
 * as IPrice, runs payment requests and refreshes the balance.
 */
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment
{
    public interface IPaymentManager
    {
        PaymentService PaymentService { get; }
        bool HasBuyOption(string identifier);
        IPrice GetBuyOption(string identifier);
        void ExecuteRequest(IPaymentRequest request);
        void RefreshBalance();
    }
}
