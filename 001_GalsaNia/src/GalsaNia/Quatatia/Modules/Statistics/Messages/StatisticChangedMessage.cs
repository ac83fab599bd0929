/*
 * Reports a statistic's new value by name. It implements IMessage directly, and Sender returns the
 * IStatistics instance given to the constructor, so handlers can query that service further.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    public class StatisticChangedMessage : IMessage
    {

        private IStatistics _statistics;

        public StatisticChangedMessage(IStatistics statistics, string stat, float newValue)
        {
            _statistics = statistics;
            Stat = stat;
            NewValue = newValue;

        }

        public float NewValue { get; private set; }

        public string Stat { get; private set; }

        public object Sender { get { return _statistics; } }
    }
}
