/*
 * Message bus message telling listeners whether effects should be on, carried in EnableEffects.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ToggleEffectsMessage : MessageBase
    {
        public bool EnableEffects;

        public ToggleEffectsMessage(object sender, bool enable) : base(sender)
        {
            EnableEffects = enable;
        }
    }
}
