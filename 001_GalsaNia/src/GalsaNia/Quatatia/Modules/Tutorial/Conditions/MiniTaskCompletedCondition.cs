/*
 * Counts mini tasks completed after activation. Every MiniTaskDoneMessage adds 1 to Progress,
 * whichever task it reports, and the "amount" parameter sets the target.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Tasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class MiniTaskCompletedCondition : TutorialCondition
    {
        public MiniTaskCompletedCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "amount")
            {
                // int.Parse throws FormatException on a non-numeric value or a missing one.
                _target = int.Parse(param.GetAttribute("value", string.Empty));
            }
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<MiniTaskDoneMessage>(OnMiniTaskDone));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnMiniTaskDone(MiniTaskDoneMessage msg)
        {
            Progress++;
        }
    }
}
