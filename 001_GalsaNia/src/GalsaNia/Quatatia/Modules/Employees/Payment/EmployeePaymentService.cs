/*
 * Client for the remote "Payment" service. buyEmployee sends the template id and gender;
 * extendEmployeeContract sends the employee id. Each call sends its typed JSON reply to the result
 * callback, or a WebError to the optional error callback. The purchase requests in this module
 * call these from PerformPurchase.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices;
using System;
namespace GalsaNia.Quatatia.Modules.Employees.Payment
{
    public class EmployeePaymentService : BaseService
    {

        public EmployeePaymentService(IRemoteServices remoting)
            : base(remoting, "Payment") {

        }

        /// <summary>
        /// The gender argument may be null. BuyEmployeeRequest passes the template id here, not an
        /// employee instance id.
        /// </summary>
        public void BuyEmployee(int employeeId, string gender, Action<BuyEmployeeResponse> resultCallback, Action<WebError> errorCallback = null) {
            UpJsonCall<BuyEmployeeResponse> call = new UpJsonCall<BuyEmployeeResponse>(this, "buyEmployee");
            call.Call(resultCallback, errorCallback, employeeId, gender);
        }

        public void ExtendEmployee(int employeeId, Action<ExtendEmployeeResponse> resultCallback, Action<WebError> errorCallback = null) {
            UpJsonCall<ExtendEmployeeResponse> call = new UpJsonCall<ExtendEmployeeResponse>(this, "extendEmployeeContract");
            call.Call(resultCallback, errorCallback, employeeId);
        }
    }
}
