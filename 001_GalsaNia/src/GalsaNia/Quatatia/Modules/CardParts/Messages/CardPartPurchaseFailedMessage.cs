/*
 * Bus signal, carrying only its sender, raised when a card-part call or completion purchase fails.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
    public class CardPartPurchaseFailedMessage : MessageBase
    {
        public CardPartPurchaseFailedMessage(object sender) 
            : base(sender)
        {
        }
    }
}
