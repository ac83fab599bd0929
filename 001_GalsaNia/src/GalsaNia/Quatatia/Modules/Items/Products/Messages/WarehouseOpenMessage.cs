/*
 * Bus message carrying only its sender; receiving it is the whole signal.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Products.Messages
{
    public class WarehouseOpenMessage : MessageBase
    {
        public WarehouseOpenMessage(object sender) : base(sender)
        {
            
        }
    }
}
