/*
 * Reports task progress as the amount the statistics service records for one action name and id,
 * re-read on every call rather than cached.
 */
using System;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
    public class StatActionProgress : ITaskProgress
    {
        private IStatistics _statistic;
        private string _action;
        private int _id;

        public StatActionProgress(IStatistics statistic, string action, int id)
        {
            _statistic = statistic;
            _action = action;
            _id = id;
        }

        public float CalcProgress()
        {
            return _statistic.GetActionAmount(_action, _id); 
        }
    }
}
