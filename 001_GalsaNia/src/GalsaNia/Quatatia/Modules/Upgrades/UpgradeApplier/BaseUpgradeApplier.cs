/*
 * Base for the appliers. Each is bound to one UpgradeType, which SupportsType compares against,
 * and ApplyUpgrade reports false unless a subclass overrides it.
 */
namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class BaseUpgradeApplier : IUpgradeApplier
	{
		private VOUpgradeTemplate.UpgradeType _supportedType;


		public BaseUpgradeApplier(VOUpgradeTemplate.UpgradeType type)
		{
			_supportedType = type;
		}

		public virtual bool ApplyUpgrade(VOUpgrade toApply)
		{
			return false;
		}

		public bool SupportsType(VOUpgradeTemplate.UpgradeType type)
		{
			return type == _supportedType;
		}
	}
}
