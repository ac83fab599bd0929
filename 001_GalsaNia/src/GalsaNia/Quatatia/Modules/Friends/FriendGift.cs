/*
 * Pairs a card with a username; both are set by the constructor and are read-only outside the
 * class.
 */
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendGift
	{
		public FriendGift (ICard card, string username)
		{
			Card = card;
			Username = username;
		}

		public ICard Card { get; private set; }

		public string Username { get; private set; }
	}
}
