/*
 * Message naming the production slot whose production was canceled; the slot is fixed at
 * construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionCanceledMessage : MessageBase
    {
        public ProductionCanceledMessage(object sender, IProductionSlot slot) : base(sender)
		{
			Slot = slot;
		}

        public IProductionSlot Slot { get; private set; }
    }
}
