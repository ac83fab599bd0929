/*
 * Applies Warehouse upgrades by changing warehouse space by the template's Upgrade_Amount through
 * the product manager, resolved once at construction. ApplyUpgrade returns true.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class WarehouseUpgradeApplier : BaseUpgradeApplier
	{
		private IProductManager _productManager;

		public WarehouseUpgradeApplier()
			:base(VOUpgradeTemplate.UpgradeType.Warehouse)
		{
			_productManager = ServiceLocator.Instance.GetService<IProductManager>();
		}

		public override bool ApplyUpgrade(VOUpgrade toApply)
		{
			_productManager.ChangeWarehouseSpace(toApply.Template.Upgrade_Amount);
			return true;
		}
	}
}
