using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
    /// <summary>
    /// A message without a payload. It only signals that the treasure chest button should refresh.
    /// </summary>
    public class UpdateTreasureChestButtonMessage : MessageBase
    {
        public UpdateTreasureChestButtonMessage(object sender) : base(sender)
        {
        }
    }
}
