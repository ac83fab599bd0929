/*
 * Message that a production finished; unlike the other production messages, it names no slot.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionFinishedMessage : MessageBase
    {
        public ProductionFinishedMessage(object sender) : base(sender)
        {
        }
    }
}
