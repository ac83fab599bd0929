/*
 * Reads no parameters and subscribes to no messages, so none of its own code ever changes
 * Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ShopCatgoryCondition : TutorialCondition
    {
        public ShopCatgoryCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
        }

        protected override void Init()
        {
        }

        protected override void Deinit()
        {
        }
    }
}
