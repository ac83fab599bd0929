/*
 * Bus signal published each time the part list and owned counts have been refreshed.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
    public class CardPartsRetrievedMessage : MessageBase
    {
        public CardPartsRetrievedMessage(object sender) 
            : base(sender)
        {
        }
    }
}
