/*
 * Reply to releaseCard: the affected card, the experience granted, and a success flag.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
    public class ReleaseCardResponse
    {
        public VOCard Card { get; set; }
        public ReceivedXp granted_xp { get; set; }
        public bool Success { get; set; }
    }
}
