/*
 * Two messages: one carries a string identifier from any sender, the other carries nothing beyond
 * its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class SetInteractableEntitiesMessage : MessageBase
    {
        public string Identifier { get; private set; }

        public SetInteractableEntitiesMessage(object sender, string identifier) : base(sender)
        {
            Identifier = identifier;
        }
    }

    public class ClearInteractableEntitiesMessage : MessageBase
    {
        /// <summary>
        /// The clear message has no payload; receiving it is the whole signal.
        /// </summary>
        public ClearInteractableEntitiesMessage(object sender) : base(sender) { }
    }
}
