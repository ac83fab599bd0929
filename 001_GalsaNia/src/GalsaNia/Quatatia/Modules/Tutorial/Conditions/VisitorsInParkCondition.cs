/*
 * Compares the "visitors_at_once" statistic with a target and fulfils once the target is reached.
 * The target comes from the constructor or, when the "amount" parameter names a game constant,
 * from IGameConstants. On Init and on each VisitorEnteredMessage the statistic is read again and
 * assigned to Progress, so progress mirrors the statistic rather than counting messages.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class VisitorsInParkCondition : TutorialCondition
    {
        private IGameConstants _constants;
        private IStatistics _statistics;

        public VisitorsInParkCondition(int id,
                                       IMessageBus bus,
                                       IGameConstants constants,
                                       IStatistics statistics,
                                       int target = 1) : base(id, bus, target)
        {
            _constants = constants;
            _statistics = statistics;
        }

        public override void InitParam(IGraphSerializer param)
        {
            if(param.GetAttribute("name", string.Empty).Equals("amount"))
            {
                // An "amount" node without a gameConstant attribute leaves the target unchanged.
                if(param.HasAttribute("gameConstant"))
                {
                    _target = (int)_constants.GetNumber(param.GetAttribute("gameConstant", string.Empty));
                }
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<VisitorEnteredMessage>(OnVisitorEntered));
            // Reading once at activation fulfils at once if the park already holds enough
            // visitors.
            UpdateProgress();
        }

        protected override void Deinit()
        {
            // intentionally left blank ;)
        }

        private void OnVisitorEntered(VisitorEnteredMessage msg)
        {
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            // Assigning rather than incrementing means a drop lowers Progress with no event and
            // only a rise fires OnProgress; with target 10, a reading of 7 reports progress and a
            // reading of 10 fulfils.
            Progress = (int)_statistics.GetStatValue("visitors_at_once");
        }
    }
}
