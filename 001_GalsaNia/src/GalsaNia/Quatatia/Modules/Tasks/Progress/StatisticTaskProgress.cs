/*
 * Reports task progress from named statistic values read through IStatistics: either one stat or
 * the sum of several.
 */
using System;

using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
    public class StatisticTaskProgress : ITaskProgress
    {
        private IStatistics _statistic;
        private string _stat;
        private string[] _stats;

        public StatisticTaskProgress(IStatistics statistic, string stat)
        {
            _statistic = statistic;
            this._stat = stat;
        }

        public StatisticTaskProgress(IStatistics statistic, string[] stats)
        {
            _statistic = statistic;
            _stats = stats;
        }

        public virtual float CalcProgress()
        {
            // The array constructor leaves _stat null and the single-name constructor leaves
            // _stats null, so a non-null array selects the summing path; an empty array gives 0.
            if (_stats != null)
            {
                float sum = 0;
                foreach (string station in _stats)
                {
                    sum += _statistic.GetStatValue(station);
                }
                return sum;
            }
            return _statistic.GetStatValue(_stat);
        }

        public virtual float CalcStartCount()
        {
            return 0;
        }
    }
}
