/*
 * Client for the "Payment" remote service with two calls, refillWonder and useWishingWell. Each is
 * sent as an UpJsonCall typed to its response class, and the error callback defaults to null.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using GalsaNia.Core.WebServices;
	using GalsaNia.Quatatia.WebServices;
	using System;

	public class WonderPaymentService : BaseService
	{
		public WonderPaymentService(IRemoteServices remoting)
			: base(remoting, "Payment")
		{
		}

		public void RefillWonder(int wonderId, Action<RefillWonderResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			UpJsonCall<RefillWonderResponse> request = new UpJsonCall<RefillWonderResponse>(this, "refillWonder");
			request.Call(resultCallback, errorCallback, wonderId);
		}

		public void UseWishingWell(int price, WishingDonationType donationType, Action<UseWishingWellResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			UpJsonCall<UseWishingWellResponse> request = new UpJsonCall<UseWishingWellResponse>(this, "useWishingWell");
			// The donation type is sent as its lowercased enum name, e.g. Xp becomes "xp".
			request.Call(resultCallback, errorCallback, price, donationType.ToString().ToLower());
		}
	}
}
