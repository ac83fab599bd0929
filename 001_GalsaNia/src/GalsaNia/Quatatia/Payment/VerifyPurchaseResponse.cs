namespace GalsaNia.Quatatia.Payment
{
    /// <summary>
    /// The server's answer to an app-store purchase it was asked to verify: the result and the
    /// balance after the purchase was booked.
    /// </summary>
    public class VerifyPurchaseResponse : PaymentResponse
    {
    }
}
