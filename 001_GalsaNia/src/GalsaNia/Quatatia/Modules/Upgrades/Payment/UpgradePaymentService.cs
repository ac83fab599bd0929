/*
 * Wraps two remote actions of the "Payment" service, starting an upgrade and buying its
 * completion. Each method builds a one-shot UpJsonCall named after the remote action, and the
 * result or error comes back only through the callbacks.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Upgrades.Payment
{
	public class UpgradePaymentService : BaseService
	{
		public UpgradePaymentService(IRemoteServices remoting) : base(remoting, "Payment")
		{
		}

		public void StartUpgrade(int buildingId, int templateId, Action<StartUpgradeResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			var call = new UpJsonCall<StartUpgradeResponse>(this, "buyUpgrade");
			// The ids are passed by position, so buildingId must come before templateId.
			call.Call(resultCallback, errorCallback, buildingId,templateId);
		}

		public void FinishUpgrade(int buildingId, int upgradeId, Action<BuyFinishUpgradeResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			var call = new UpJsonCall<BuyFinishUpgradeResponse>(this, "finishUpgrade");
			call.Call(resultCallback, errorCallback, buildingId,upgradeId);
		}
	}
}
