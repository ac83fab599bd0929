using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
	/// <summary>
	/// Message to indicate that all QuataTia cards have been received
	/// </summary>
	public class AllCardsReceivedMessage : MessageBase
	{
		/// <summary>
		/// Only the sender is carried; receivers fetch the cards themselves.
		/// </summary>
		public AllCardsReceivedMessage(object sender) : base(sender)
		{
			
		}
	}
}
