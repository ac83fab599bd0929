/*
 * Fills the upgrade slot views under UpgradeList for one building from the upgrade manager, and
 * fills them again when an upgrade of that building changes. Refresh runs only once both the
 * building and the manager are set, which is why Init and SetBuildingData both call it. Slots
 * forward their clicks back through StartUpgrade, FinishUpgrade and CompleteUpgrade to the
 * manager.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Upgrades.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class UpgradeComponentViewmodel : ViewModelBehavior
	{
		private UpgradeManager _upgradeManager;
		private BuildingDataProvider _building;

		public LayoutGroup UpgradeList;

		public UpgradeComponentViewmodel()
		{
		}

		protected override void Init()
		{
			AddSubscribtionForCleanup(_bus.Subscribe<UpgradeChangedMessage>(OnUpgradeChanged));
			Refresh();
		}

		protected override void registerServices()
		{
			base.registerServices();

			// The `as` cast gives null if the registered IUpgradeManager is not an UpgradeManager,
			// and Refresh then does nothing.
			_upgradeManager = _serviceLocator.GetService<IUpgradeManager>() as UpgradeManager;
		}

		public void SetBuildingData(BuildingDataProvider building)
		{
			_building = building;
			Refresh();
		}


		private void Refresh()
		{
			if (_building != null && _upgradeManager != null)
			{
				var unsortedTemplates = _upgradeManager.GetUpgradeTemplatesForBuilding(_building);
				// Templates are sorted by Stage, but upgrade records are paired with them only by
				// position, so the i-th record is shown with the i-th template.
				var templates = unsortedTemplates.OrderBy(each=>each.Stage).ToList();
				var upgrades = _upgradeManager.GetUpgradesForBuilding(_building);

				var uss = UpgradeList.GetComponentsInChildren<UpgradeSlotViewModel>();

				// Once a slot without a finished upgrade has been seen, every later slot gets
				// startable false. Example: records [finished, running] and 3 slots give true,
				// true, false.
				bool firstStartable = false;
				for (int i = 0;i<uss.Count();i++)
				{
					var us = uss.ElementAt(i);
					VOUpgrade upgrade = null;
					VOUpgradeTemplate template = null;
					if (i < templates.Count())
					{
						template = templates.ElementAt(i);
					}
					if (i < upgrades.Count())
					{
						upgrade = upgrades.ElementAt(i);

					}
					// Slots beyond the template or record count get null for that part.
					us.SetData(upgrade,template,!firstStartable);
					if (upgrade==null || !upgrade.Finished)
					{
						if (!firstStartable)
						{
							firstStartable = true;
						}
					}
				}
			}
		}

		public void StartUpgrade(VOUpgradeTemplate template)
		{
			_upgradeManager.StartUpgrade(_building, template);
		}

		public void FinishUpgrade(VOUpgrade upgrade)
		{
			_upgradeManager.FinishUpgrade(_building,upgrade);
		}

		public void CompleteUpgrade(VOUpgrade upgrade)
		{
			_upgradeManager.AssumeUpgradeFinished(_building, upgrade);
		}
		
		/// <summary>
		/// Messages for other buildings are ignored; _building is read here without a null check.
		/// </summary>
		public void OnUpgradeChanged(UpgradeChangedMessage message)
		{
			if (message.Upgrade.Building_Instance_Id == _building.Id)
			{
				Refresh();
			}
		}

		
	}
}
