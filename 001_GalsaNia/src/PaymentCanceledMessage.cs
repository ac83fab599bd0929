/*
 * Message with no data besides its sender; subscribers tell it apart by its type alone.
 */
using GalsaNia.Core.Messages;

public class PaymentCanceledMessage : MessageBase
{
	public PaymentCanceledMessage(object sender) : base(sender)
	{
	}
}
