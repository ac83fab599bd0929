/*
 * Published when a booster is redeemed; Cards holds the cards the server returned, as ICard.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    public class BoosterClosedMessage : MessageBase
    {
        public List<ICard> Cards;

        public BoosterClosedMessage(object sender, List<ICard> cards)
            : base(sender)
        {
            Cards = cards;
        }
    }
}
