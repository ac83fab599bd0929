/*
 * Two messages that each carry a merchant task slot along with their sender, one for a task that
 * was created and one for a task that was declined; each sets its slot once in the constructor,
 * and code outside the class can only read it.
 */
using GalsaNia.Core.Messages;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;

namespace Galsania.Quatatia.Modules.Merchant.Messages
{
    public class MerchantTaskCreatedMessage : MessageBase
    {
        public MerchantTaskCreatedMessage(object sender, IMerchantTaskSlot slot)
            : base(sender)
        {
            Slot = slot;
        }
        public IMerchantTaskSlot Slot { get; private set; }
    }
    
    public class MerchantTaskDeclinedMessage : MessageBase
    {
        public MerchantTaskDeclinedMessage(object sender, IMerchantTaskSlot slot)
            : base(sender)
        {
            Slot = slot;
        }
        public IMerchantTaskSlot Slot { get; private set; }
    }
}
