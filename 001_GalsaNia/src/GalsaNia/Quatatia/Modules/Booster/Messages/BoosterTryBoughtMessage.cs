/*
 * Carries no data; it announces that a reveal try was bought and RevealsLeft was updated.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    public class BoosterTryBoughtMessage : MessageBase
    {
        public BoosterTryBoughtMessage(object sender)
            : base(sender)
        {
        }
    }
}
