/*
 * Payment response whose Data holds a success flag and the building data as a raw JToken, which
 * the request passes to BuildingDataProvider.UpdateData.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment
{
    public class EmployeeSlotResponseData
    {
        public bool Success { get; set; }

        public JToken Data { get; set; }
    }

    public class BuyEmployeeSlotResponse : PaymentResponse
    {
        public EmployeeSlotResponseData Data { get; set; }
    }
}
