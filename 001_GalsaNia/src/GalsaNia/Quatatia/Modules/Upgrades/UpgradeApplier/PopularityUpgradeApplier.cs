/*
 * Popularity upgrades keep the base ApplyUpgrade, which returns false.
 */
namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class PopularityUpgradeApplier : BaseUpgradeApplier
	{
		public PopularityUpgradeApplier()
			:base(VOUpgradeTemplate.UpgradeType.Popularity)
		{
		}
	}
}
