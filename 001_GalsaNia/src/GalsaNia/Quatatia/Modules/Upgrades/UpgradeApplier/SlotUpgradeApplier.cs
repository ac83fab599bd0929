/*
 * Applies Slot upgrades by unlocking one production slot of the upgrade's building, resolved
 * through the ProductionManager at construction.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Production;

namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class SlotUpgradeApplier : BaseUpgradeApplier
	{

		private ProductionManager _productionManager;

		public SlotUpgradeApplier()
			:base(VOUpgradeTemplate.UpgradeType.Slot)
		{
			_productionManager = ServiceLocator.Instance.GetService<IProductionManager>() as ProductionManager;
		}

		public override bool ApplyUpgrade(VOUpgrade toApply)
		{
			var slots = _productionManager.GetProductionSlotsForBuilding(toApply.Building_Instance_Id);
			// Picks the first slot of type Upgrade that is still locked, so each application
			// unlocks one more slot. Returns false once none are left locked.
			var slot = slots.Where(each=>each.Type == ProductionSlotType.Upgrade && each.Locked == true).FirstOrDefault();
			if (slot!=null)
			{
				slot.Locked = false;
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
