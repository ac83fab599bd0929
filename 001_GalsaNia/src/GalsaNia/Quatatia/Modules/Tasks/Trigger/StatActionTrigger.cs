/*
 * Calls Trigger each time a StatActionChangedMessage reports the configured action name, compared
 * by ordinal string equality; CheckTrigger is virtual so subclasses can change the match.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public class StatActionTrigger : BaseTaskTrigger
    {
        private string _action;

        public StatActionTrigger(IMessageBus bus, string action)
        {
            _action = action;
            // Every matching message fires again; nothing here limits the trigger to a single
            // firing.
            AddSubscription(bus.Subscribe<StatActionChangedMessage>(OnStatChanged));
        }

        private void OnStatChanged(StatActionChangedMessage msg)
        {
            if (CheckTrigger(msg.Action))
            {
                Trigger();
            }
        }

        protected virtual bool CheckTrigger(string stat)
        {
            if (_action == stat)
            {
                return true;
            }

            return false;
        }
    }
}
