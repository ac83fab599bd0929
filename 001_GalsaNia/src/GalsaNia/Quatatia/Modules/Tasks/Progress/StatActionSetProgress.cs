/*
 * Reports task progress as the statistics service's set amount for one action name, queried anew
 * on every call and keyed by name alone.
 */
using System;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
    public class StatActionSetProgress : ITaskProgress
    {
        private IStatistics _statistic;
        private string _action;

        public StatActionSetProgress(IStatistics statistic, string action)
        {
            _statistic = statistic;
            _action = action;
        }

        public float CalcProgress()
        {
            return _statistic.GetActionSetAmount(_action);
        }
    }
}
