/*
 * Handles one kind of upgrade: SupportsType tells which UpgradeType it takes, and ApplyUpgrade
 * returns a bool.
 */
using GalsaNia.Quatatia.Modules.Upgrades;

namespace GalsaNia.Quatatia.Modules.Upgrades.UpgradeApplier {
public interface IUpgradeApplier {
    bool SupportsType(VOUpgradeTemplate.UpgradeType type);

    bool ApplyUpgrade(VOUpgrade toApply);
}
}
