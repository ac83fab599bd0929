/*
 * Carries the wishing well's decoration data into WishingWellWindow, which reads it through
 * _windowAction.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using Modules.Windows;
	using Park;

	public class WishingWellWindowAction : BaseWindowAction
	{
		public WishingWellWindowAction(DecorationDataProvider wishingWell)
		{
			WishingWell = wishingWell;
		}

		public DecorationDataProvider WishingWell
		{
			get;
			private set;
		}
	}
}
