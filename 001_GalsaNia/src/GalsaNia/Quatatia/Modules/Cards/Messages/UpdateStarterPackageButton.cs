/*
 * A bus message that carries only its sender and has no payload fields.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
    public class UpdateStarterPackageButton : MessageBase
    {
        public UpdateStarterPackageButton(object sender) : base(sender)
        {
        }
    }
}
