/*
 * Message naming the production slot in which a production started, set once in the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionStartedMessage : MessageBase
    {
        public ProductionStartedMessage(object sender, IProductionSlot slot) : base(sender)
        {
            Slot = slot;
        }

        public IProductionSlot Slot{ get; private set; }
    }
}
