using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Market
{
	/// <summary>
	/// Sent after a shelf took the server's new product, stock or price.
	/// </summary>
	public class MarketShelfChangedMessage : MessageBase
	{
		public MarketShelfChangedMessage(object sender, IMarketShelf shelf) : base(sender)
		{
			Shelf = shelf;
		}

		public IMarketShelf Shelf { get; private set; }
	}
}
