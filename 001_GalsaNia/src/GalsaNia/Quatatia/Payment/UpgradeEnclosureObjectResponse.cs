/*
 * Result of upgradeEnclosureObject, with its payload typed as UpgradeEnclosureObjectData.
 */
namespace GalsaNia.Quatatia.Payment
{
    public class UpgradeEnclosureObjectResponse : PaymentResponse
    {
        public UpgradeEnclosureObjectData Data;
    }
}
