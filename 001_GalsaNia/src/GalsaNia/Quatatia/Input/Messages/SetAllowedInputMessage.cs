/*
 * Message that carries an AllowedInput value from any sender object.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class SetAllowedInputMessage : MessageBase
    {
        /// <summary>
        /// The private setter means the value is fixed once the constructor runs.
        /// </summary>
        public AllowedInput Allowed { get; private set; }

        public SetAllowedInputMessage(object sender, AllowedInput allowed) : base(sender)
        {
            Allowed = allowed;
        }
    }
}
