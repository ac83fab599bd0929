/*
 * Message carrying the trashed card. The reference is fixed at construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
	public class CardTrashedMessage : MessageBase
	{
		public CardTrashedMessage(object sender, ICard card) : base(sender)
		{
			Card = card;
		}

		public ICard Card { get; private set; }
	}
}
