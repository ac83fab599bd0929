/*
 * Applies Maximum upgrades by raising the matching building's cur_max_production by the template's
 * Upgrade_Amount. The entity manager is taken from the instance that is current at construction.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier
{
	public class MaximumUpgradeApplier : BaseUpgradeApplier
	{
		private IEntityManager _entities;

		public MaximumUpgradeApplier()
			:base(VOUpgradeTemplate.UpgradeType.Maximum)
		{
			_entities = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
		}

		public override bool ApplyUpgrade(VOUpgrade toApply)
		{
			var entities = _entities.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
			// Reads a BuildingDataProvider from every building entity, and matches its Id against
			// the upgrade's Building_Instance_Id.
			var building = entities.Where(each => each.GetModule<BuildingDataProvider>().Id == toApply.Building_Instance_Id).FirstOrDefault();
			var provider = building.GetModule<BuildingDataProvider>();
			// Example: cur_max_production 20 and Upgrade_Amount 5 give 25, and applying the
			// upgrade again adds 5 more.
			provider.Data.cur_max_production += toApply.Template.Upgrade_Amount;
			return true;
		}
	}
}
