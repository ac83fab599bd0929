/*
 * The typed server response for starting a debris cleaning, with no fields beyond the base payment
 * response.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Assets.Quatatia.Park.Debris.Payment
{
	public class StartCleaningDebrisResponse : PaymentResponse
	{
		public StartCleaningDebrisResponse()
		{
		}
	}
}
