/*
 * Message with no data besides its sender; subscribers tell it apart by its type alone.
 */
using GalsaNia.Core.Messages;

public class PremiumPaymentSucceededMessage : MessageBase
{
    public PremiumPaymentSucceededMessage(object sender) : base(sender)
    {
        
    }
}
