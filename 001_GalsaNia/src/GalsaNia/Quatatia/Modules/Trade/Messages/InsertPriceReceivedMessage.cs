/*
 * Bus message carrying a price with a string identifier. Both are set once in the constructor and
 * are read-only after that.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment;


namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
	public class InsertPriceReceivedMessage : MessageBase
	{
		public InsertPriceReceivedMessage (object sender, string identifier, IPrice price) : base (sender)
		{
			Identifier = identifier;
			Price = price;
		}

		public string Identifier { get; private set; }

		public IPrice Price { get; private set; }
	}
}
