/*
 * Window action holding one building, set at construction and read-only afterwards.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeWindowAction : BaseWindowAction
    {
        public UpgradeWindowAction(BuildingDataProvider buildingData)
        {
            BuildingData = buildingData;
        }

        public BuildingDataProvider BuildingData { get; private set; }
    }
}
