/*
 * Response to a booster purchase; Data.Booster holds the bought pack, which BoosterWindow adds to
 * its counts.
 */
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
    public class BuyBoosterData
    {
        public VOBooster Booster { get; set; }
    }

    public class BuyBoosterResponse : PaymentResponse
    {
        public BuyBoosterData Data { get; set; }
    }
}
