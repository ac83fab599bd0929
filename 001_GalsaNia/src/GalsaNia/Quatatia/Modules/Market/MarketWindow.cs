using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Market
{
	/// <summary>
	/// The window a market building opens, for the shelves of the building its action names.
	/// </summary>
	public class MarketWindow : BaseWindow<MarketWindowAction>
	{
	}
}
