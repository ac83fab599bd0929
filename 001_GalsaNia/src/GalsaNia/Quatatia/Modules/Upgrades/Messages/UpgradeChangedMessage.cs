/*
 * Bus message naming a changed upgrade; BuildingUpgradeModule adds it to the matching building's
 * list and recalculates that building's stage.
 */
using GalsaNia.Core.Messages;
using System.Xml.Serialization;

namespace GalsaNia.Quatatia.Modules.Upgrades.Messages
{
    public class UpgradeChangedMessage : MessageBase
    {
        public VOUpgrade Upgrade { get; private set; }


        public UpgradeChangedMessage(object sender, VOUpgrade upgrade):base(sender)
        {
            Upgrade = upgrade;
        }

    }

}
