/*
 * Calls Trigger on every StatisticsReceivedMessage regardless of content, and on each
 * StatisticChangedMessage whose stat name equals the configured one; both subscriptions are made
 * in the constructor.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class StatisticChangedTrigger : BaseTaskTrigger
    {
        private string _stat;

        public StatisticChangedTrigger(IMessageBus bus, string stat)
        {
            _stat = stat;
            AddSubscription(bus.Subscribe<StatisticChangedMessage>(OnStatChanged));
            AddSubscription(bus.Subscribe<StatisticsReceivedMessage>(OnStatsReceived));
        }

        private void OnStatsReceived(StatisticsReceivedMessage msg)
        {
            // Fires without any check, so a received batch of statistics always triggers,
            // whichever stat this trigger watches.
            Trigger();
        }

        private void OnStatChanged(StatisticChangedMessage msg)
        {
            if (CheckTrigger(msg.Stat))
            {
                Trigger();
            }
        }

        protected virtual bool CheckTrigger(string stat)
        {
            // Ordinal comparison with _stat as the receiver, so a null message stat simply does
            // not match.
            if (_stat.Equals(stat))
            {
                return true;
            }

            return false;
        }
    }
}
