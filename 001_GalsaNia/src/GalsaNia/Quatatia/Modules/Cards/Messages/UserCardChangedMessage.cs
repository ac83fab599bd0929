/*
 * Message reporting a change in one card's amount, with the count before and after. Unlike the
 * other card messages, its properties remain publicly settable after construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
    public class UserCardChangedMessage : MessageBase
    {
        public UserCardChangedMessage(object sender, ICard changedCard, int oldCount, int newCount )
            : base( sender )
        {
            this.ChangedCard = changedCard;
            OldCount = oldCount;
            NewCount = newCount;
        }

        public ICard ChangedCard { get; set; }

        public int OldCount { get; set; }

        public int NewCount { get; set; }
        

    }
}
