/*
 * Upgrade contract: stores upgrade templates and user upgrades, looks up upgrades and templates
 * for a building, checks whether an upgrade is possible or a next one exists, and starts upgrades.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades {
public interface IUpgradeManager {
    VOUpgradeTemplate[] GetUpgradeTemplates();

    void SetUpgradeTemplates(VOUpgradeTemplate[] upgrades);

    IEnumerable<VOUpgrade> GetUserUpgrades();

    void SetUserUpgrades(IEnumerable<VOUpgrade> userUpgrades);

    /// <summary>
    /// Building lookups come in two forms, by instance id or by BuildingDataProvider, and
    /// HasNextUpgrade needs both the instance id and the template id.
    /// </summary>
    VOUpgrade GetUpgradeForBuilding(int buildingInstanceId);

    VOUpgrade GetUpgradeForBuilding(BuildingDataProvider building);

    IEnumerable<VOUpgrade> GetUpgradesForBuilding(BuildingDataProvider building);

    IEnumerable<VOUpgradeTemplate> GetUpgradeTemplatesForBuilding(BuildingDataProvider building);

    VOUpgradeTemplate GetNextPossibleUpgradeForBuilding(BuildingDataProvider building);

    bool UpgradePossible(BuildingDataProvider building, VOUpgradeTemplate template);

    VOUpgrade UpgradeChanged(VOUpgrade upgrade);

    bool HasNextUpgrade(int buildingInstanceId, int buildingTemplateId);

    void StartUpgrade(BuildingDataProvider building, VOUpgradeTemplate template);
}
}
