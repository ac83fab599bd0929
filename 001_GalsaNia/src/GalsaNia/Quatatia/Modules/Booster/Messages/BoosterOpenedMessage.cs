/*
 * Published when an open booster is loaded; BoosterGameData is the same object the manager keeps
 * and changes on reveals.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Booster.Messages
{
    public class BoosterOpenedMessage : MessageBase
    {
        public BoosterOpenedMessage(object sender, IBoosterGameData boosterGameData)
            : base(sender)
        {
            BoosterGameData = boosterGameData;
        }

        public IBoosterGameData BoosterGameData { get; private set; }
    }
}
