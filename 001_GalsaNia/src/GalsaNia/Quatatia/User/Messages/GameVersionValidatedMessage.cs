/*
 * Message telling whether the game version is valid; the flag is fixed at construction because its
 * setter is private.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
    public class GameVersionValidatedMessage : MessageBase
    {
        public GameVersionValidatedMessage(object sender, bool versionValid)
            : base(sender)
        {
            VersionValid = versionValid;
        }

        public bool VersionValid { get; private set; }
    }
}
