/*
 * Event payload naming the condition that raised it and a progress count; the count defaults to 0,
 * which is what fulfilment events carry.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ConditionEventArgs : EventArgs
    {

        public ConditionEventArgs(ICondition condition, int progress = 0)
        {
            Condition = condition;
            Progress = progress;
        }

        public ICondition Condition { get; private set; }

        public int Progress { get; private set; }
    }
}
