/*
 * Published once per revealed card, with its slot. RandomCard is true for cards from the random
 * reveal call and false for a single chosen slot.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Booster.DataTransfer;
namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    public class CardRevealedMessage : MessageBase
    {
        public CardRevealedMessage(object sender, VOBoosterCard card, int slotId, bool randomCard)
            : base(sender)
        {
            Card = card;
            SlotId = slotId;
            RandomCard = randomCard;
        }

        public VOBoosterCard Card { get; private set; }
        public int SlotId { get; private set; }
        public bool RandomCard { get; private set; }
    }
}
