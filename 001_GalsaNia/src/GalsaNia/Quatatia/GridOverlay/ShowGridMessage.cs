/*
 * Sender-only message that adds no data beyond MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.GridOverlay
{
  public class ShowGridMessage : MessageBase 
  {
    public ShowGridMessage(object sender) : base(sender)
    {
    }
  }
}
