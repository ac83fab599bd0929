using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Market
{
	/// <summary>
	/// Sent when a market building sold products in a simulation step.
	/// </summary>
	public class MarketProductsSoldMessage : MessageBase
	{
		public MarketProductsSoldMessage(object sender, int buildingId) : base(sender)
		{
			BuildingId = buildingId;
		}

		public int BuildingId { get; private set; }
	}
}
