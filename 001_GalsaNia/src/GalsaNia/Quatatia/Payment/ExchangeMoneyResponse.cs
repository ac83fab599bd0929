/*
 * Typed result of an exchangeMoney call, adding nothing to PaymentResponse.
 */
namespace GalsaNia.Quatatia.Payment
{
    public class ExchangeMoneyResponse : PaymentResponse
    {
    }
}
