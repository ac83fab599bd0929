/*
 * Typed result of the startCleanDebris call, adding no members to PaymentResponse.
 */
namespace GalsaNia.Quatatia.Payment
{
	public class StartCleaningDebrisResponse : PaymentResponse
	{
	}
}
