using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Wonder
{
	/// <summary>
	/// Server reply to a wishing-well donation. Its payload is kept in Data.
	/// </summary>
	public class UseWishingWellResponse : PaymentResponse
	{
		public UseWishingWellResponse() : base() { }

		public WishingWellResponseData Data
		{
			get;
			set;
		}
	}
}
