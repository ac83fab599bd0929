/*
 * Published when no booster is open. It carries the available boosters and their prices from the
 * getOpenBooster response, so a view can offer a choice.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    public class BoostersReceivedMessage : MessageBase
    {
        public BoostersReceivedMessage(object sender, IEnumerable<VOBooster> boosters, IEnumerable<VOBoosterPrice> prices) : base(sender)
        {
            Boosters = boosters;
            Prices = prices;
        }

        public IEnumerable<VOBooster> Boosters { get; private set; }
        public IEnumerable<VOBoosterPrice> Prices { get; private set; }
    }
}
