/*
 * Sends merchant payment calls to the remote service named "Payment". AccelerateMerchant invokes
 * the accelerateMerchantCooldown method with the slot id and passes the parsed response, or a web
 * error, to the callbacks given.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using System;
using Galsania.Quatatia.Modules.Merchant.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Upgrades.Payment
{
    public class MerchantPaymentService : BaseService
    {
        public MerchantPaymentService(IRemoteServices remoting)
            : base(remoting, "Payment")
        {
        }

        public void AccelerateMerchant(int slotId, Action<AccelerateMerchantResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            // The error callback may be null because it is optional.
            UpJsonCall<AccelerateMerchantResponse> upCall = new UpJsonCall<AccelerateMerchantResponse>(this, "accelerateMerchantCooldown");
            upCall.Call(resultCallback, errorCallback, slotId);
        }
    }
}
