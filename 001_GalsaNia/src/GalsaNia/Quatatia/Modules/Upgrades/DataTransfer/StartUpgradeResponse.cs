/*
 * Payment response carrying the started upgrade in its lowercase data field.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Upgrades.DataTransfer
{
    public class StartUpgradeResponse : PaymentResponse
    {
        public VOUpgrade data;
    }
}
