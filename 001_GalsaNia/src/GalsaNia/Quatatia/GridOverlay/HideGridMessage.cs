/*
 * Sender-only message that adds no data beyond MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.GridOverlay
{
  public class HideGridMessage : MessageBase
  {
    public HideGridMessage(object sender) : base(sender)
    {
    }
  }
}
