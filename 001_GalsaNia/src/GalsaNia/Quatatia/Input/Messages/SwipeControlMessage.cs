using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Messages
{
    /// <summary>
    /// Sent when the park starts scrolling under the finger ("block") and when it stops ("release"),
    /// so swipe controls can hold still meanwhile.
    /// </summary>
    public class SwipeControlMessage : MessageBase
    {
        public string Command { get; private set; }

        public SwipeControlMessage(object sender, string command) : base(sender)
        {
            Command = command;
        }
    }
}
