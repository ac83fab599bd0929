using GalsaNia.Core.Messages;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
	/// <summary>
	/// Message to indicate that the level cards have been received
	/// </summary>
	public class LevelCardsReceivedMessage : MessageBase
	{
		/// <summary>
		/// The sequence is stored as given, so a lazy query is evaluated again each time a receiver
		/// enumerates it.
		/// </summary>
		public LevelCardsReceivedMessage(object sender, IEnumerable<ICard> levelCards ) : base(sender)
		{
			LevelCards = levelCards;
		}
		
		public IEnumerable<ICard> LevelCards
		{
			get; private set;
		}
	}
}
