/*
 * Wraps the remote "Payment" service. Each public method builds an UpJsonCall bound to this
 * service and a remote method name, then hands it the caller's result and error callbacks along
 * with the arguments, in the order listed. Results arrive only through those callbacks, typed as
 * the response class named in the call, since every method returns void.
 */
using GalsaNia.Assets.Quatatia.Park.Debris.Payment;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentService : BaseService
    {

        public PaymentService(IRemoteServices remoting)
            : base(remoting, "Payment")
        {
        }

        /// <summary>
        /// The option string is the only argument sent, and the error callback may be left null.
        /// </summary>
        public void GetBuyOptions(string option, Action<GetBuyOptionsResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            UpJsonCall<GetBuyOptionsResponse> call = new UpJsonCall<GetBuyOptionsResponse>(this, "getBuyOptions");
            call.Call(resultCallback, errorCallback, option);
        }

		public void ExchangeMoney(int amount, Action<ExchangeMoneyResponse> resultCallback, Action<WebError> errorCallback = null)
		{
            UpJsonCall<ExchangeMoneyResponse> call = new UpJsonCall<ExchangeMoneyResponse>(this, "exchangeMoney");
            call.Call(resultCallback, errorCallback, amount);
		}

        /// <summary>
        /// Called under the remote name expandPark, with the payment identifier sent before the
        /// direction.
        /// </summary>
        public void ExpandBuildingZone(String paymentIdentifier, String direction, Action<ExpandBuildingZoneResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            UpJsonCall<ExpandBuildingZoneResponse> call = new UpJsonCall<ExpandBuildingZoneResponse>(this, "expandPark");
            call.Call(resultCallback, errorCallback, paymentIdentifier, direction);
        }

        /// <summary>
        /// Sends id first, then priceState.
        /// </summary>
        public void RechargeEnclosureObject(int id, int priceState, Action<RechargeEnclosureObjectResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            UpJsonCall<RechargeEnclosureObjectResponse> call = new UpJsonCall<RechargeEnclosureObjectResponse>(this, "rechargeEnclosureObject");
            call.Call(resultCallback, errorCallback, id, priceState);
        }

        public void UpgradeEnclosureObject(int id, Action<UpgradeEnclosureObjectResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            UpJsonCall<UpgradeEnclosureObjectResponse> call = new UpJsonCall<UpgradeEnclosureObjectResponse>(this, "upgradeEnclosureObject");
            call.Call(resultCallback, errorCallback, id);
        }

        /// <summary>
        /// Unlike the other methods, the result callback comes first and id second. instantClean
        /// defaults to false and is sent after id under startCleanDebris.
        /// </summary>
        public void StartCleaningDebris(Action<StartCleaningDebrisResponse> resultCallback, int id, bool instantClean = false, Action<WebError> errorCallback = null)
		{
            UpJsonCall<StartCleaningDebrisResponse> call = new UpJsonCall<StartCleaningDebrisResponse>(this, "startCleanDebris");
            call.Call(resultCallback, errorCallback, id, instantClean);
        }
    }
}
