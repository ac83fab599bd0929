/*
 * Message with no payload besides its sender, signalling that user cards need updating.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
    public class UserCardsUpdateRequired : MessageBase
    {
        public UserCardsUpdateRequired(object sender)
            : base(sender)
        {
        }
    }
}
