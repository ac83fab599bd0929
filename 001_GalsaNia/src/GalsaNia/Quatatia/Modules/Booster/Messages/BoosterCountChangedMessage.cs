/*
 * Published whenever the booster count is set, whether from start data or a server response,
 * carrying the new count.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    public class BoosterCountChangedMessage : MessageBase
    {
        public BoosterCountChangedMessage(object sender, int newCount) : base(sender)
        {
            NewCount = newCount;
        }

        public int NewCount { get; set; }
    }
}
