/*
 * Payment response whose Data holds the stage and XP of a bought finish.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Upgrades.DataTransfer
{
    public class BuyFinishUpgradeResponse : PaymentResponse
    {
        public BuyFinishUpgradeData Data { get; set; }
    }
}
