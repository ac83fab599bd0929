/*
 * Message naming the production slot whose products were collected; the slot cannot change after
 * construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionCollectedMessage : MessageBase
    {
        public ProductionCollectedMessage(object sender, IProductionSlot slot) : base(sender)
        {
            Slot = slot;
        }

        public IProductionSlot Slot { get; private set; }
    }
}
