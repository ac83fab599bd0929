using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
    /// <summary>
    /// Message to indicate that the users cards have been received
    /// </summary>
    public class UserCardsReceivedMessage : MessageBase
    {
        /// <summary>
        /// Signals arrival only; it carries no card data.
        /// </summary>
        public UserCardsReceivedMessage(object sender)
			: base( sender )
		{
		}
		
    }
}
