/*
 * Obsolete message carrying the CardViewModel passed to its constructor. CardVM is read-only after
 * construction.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
	[Obsolete( "Currently not in use" )]
	public class CardBarCardSelectedMessage : MessageBase
	{
		public CardBarCardSelectedMessage(object sender, CardViewModel cardVM) : base(sender)
		{
			this.CardVM = cardVM;
		}

		public CardViewModel CardVM { get; private set; }
	}
}
