/*
 * Sends booster purchases to the Payment remote service. Unlike BoosterService, each purchase
 * builds a fresh UpJsonCall and hands it the caller's result callback and optional error callback,
 * so replies go to those callbacks rather than to shared events. BuyAnotherTry sends a booster id
 * to buyBoosterTry, and BuyBooster sends a quality to buyBooster.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using System;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
    public class BoosterPaymentService : BaseService
    {
        public BoosterPaymentService(IRemoteServices remoting) : base(remoting, "Payment") { }

        public void BuyAnotherTry(int boosterId, System.Action<BuyAnotherTryResponse> resultCallback, System.Action<WebError> errorCallback = null)
        {
            UpJsonCall<BuyAnotherTryResponse> jsonCall = new UpJsonCall<BuyAnotherTryResponse>(this, "buyBoosterTry");
            jsonCall.Call(resultCallback, errorCallback, boosterId);
        }

        public void BuyBooster(int quality, System.Action<BuyBoosterResponse> resultCallback, System.Action<WebError> errorCallback = null)
        {
            UpJsonCall<BuyBoosterResponse> jsonCall = new UpJsonCall<BuyBoosterResponse>(this, "buyBooster");
            jsonCall.Call(resultCallback, errorCallback, quality);
        }
    }
}
