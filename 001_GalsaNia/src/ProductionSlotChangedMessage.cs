/*
 * Bus message that carries a slot id and a ProductSelectionViewModel, with its sender passed to
 * MessageBase.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;

public class ProductionSlotChangedMessage : MessageBase
{
	public ProductionSlotChangedMessage(object sender) : base(sender)
	{
	}

	public int SlotId { get; set; }

    public ProductSelectionViewModel Product { get; set; }
}
