/*
 * Bus signal published after a successful redeem, carrying the cached part card whose count was
 * just updated.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
    public class CardRedeemedMessage : MessageBase
    {
        public CardRedeemedMessage(object sender, ICard card)
            : base(sender)
        {
            Card = card;
        }

        public ICard Card { get; private set; }
    }
}
