/*
 * Message carrying the selected card. The reference is set once by the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
	public class CardSelectedMessage : MessageBase
	{
		public CardSelectedMessage(object sender, ICard card) : base(sender)
		{
			Card = card;
		}

		public ICard Card { get; private set; }
	}
}
