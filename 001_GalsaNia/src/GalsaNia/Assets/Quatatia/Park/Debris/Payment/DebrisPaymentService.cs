/*
 * Sends the "startCleanDebris" remote call to the "Payment" service. It passes the debris id and
 * an instant flag, and routes the result or the error to the given callbacks.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using System;

namespace GalsaNia.Assets.Quatatia.Park.Debris.Payment
{
	public class DebrisPaymentService : BaseService
	{
		private UpJsonCall<StartCleaningDebrisResponse> startCleaningDebris;

		public DebrisPaymentService(IRemoteServices remoting) : base(remoting, "Payment")
		{
			this.startCleaningDebris = new UpJsonCall<StartCleaningDebrisResponse>(this, "startCleanDebris");
		}

		public void StartCleaningDebris(Action<StartCleaningDebrisResponse> resultCallback, int id, bool instantClean = false, Action<WebError> errorCallback = null)
		{
			// Each request builds its own call object and sends the arguments in order: id, then
			// instantClean.
			UpJsonCall<StartCleaningDebrisResponse> upJsonCall = new UpJsonCall<StartCleaningDebrisResponse>(this, "startCleanDebris");
			upJsonCall.Call(resultCallback, errorCallback, new object[]
			{
				id,
				instantClean
			});
		}
	}
}
