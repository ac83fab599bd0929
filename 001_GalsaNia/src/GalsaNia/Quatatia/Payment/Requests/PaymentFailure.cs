/*
 * Lists why a payment can fail; None, the default zero value, means no failure.
 */
namespace GalsaNia.Quatatia.Payment.Requests
{ 
public enum PaymentFailure
 {   
    None,   
    Level,   
    Balance,   
    BalancePremium,   
    Invalid,   
    NoPriceSelected,   
    Connection 
 }
}
