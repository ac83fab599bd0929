/*
 * Applies Worker upgrades by locating the building entity whose BuildingDataProvider Id equals the
 * upgrade's Building_Instance_Id.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class WorkerUpgradeApplier : BaseUpgradeApplier
	{
		private IEntityManager _entities;

		public WorkerUpgradeApplier()
			: base(VOUpgradeTemplate.UpgradeType.Worker)
		{
			_entities = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
		}

		public override bool ApplyUpgrade(VOUpgrade toApply)
		{
			var entities = _entities.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
			var building = entities.Where(each => each.GetModule<BuildingDataProvider>().Id == toApply.Building_Instance_Id).FirstOrDefault();
			var provider = building.GetModule<BuildingDataProvider>();
			// Sets a flag rather than adding an amount, so applying it again leaves the same
			// value, and Upgrade_Amount is not read.
			provider.Data.unlocked_upgrade = 1;
			return true;
		}
	}
}
