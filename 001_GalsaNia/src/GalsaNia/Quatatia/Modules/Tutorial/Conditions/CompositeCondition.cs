/*
 * Combines child conditions into one. On activation it hooks into every child's progress and
 * fulfilled events and activates each child. It sets its own Fulfilled flag once all children
 * report fulfilled. The children come through the constructor, not through InitParam.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class CompositeCondition : TutorialCondition
    {
        public CompositeCondition(int id, IMessageBus bus, IEnumerable<ICondition> conditions)
            : base(id, bus, 1)
        {
            Conditions = conditions;
        }

        public IEnumerable<ICondition> Conditions { get; private set; }

        protected override void Init()
        {
            foreach (var condition in Conditions)
            {
                condition.OnProgress += condition_OnProgress;
                condition.OnFullfilled += condition_OnFullfilled;
                condition.Activate();
            }
        }

        /// <summary>
        /// Removes the handlers added in Init, so later child events no longer reach this instance.
        /// </summary>
        protected override void Deinit()
        {
            foreach (var condition in Conditions)
            {
                condition.OnProgress -= condition_OnProgress;
                condition.OnFullfilled -= condition_OnFullfilled;
            }
        }

        private void condition_OnFullfilled(object sender, ConditionEventArgs args)
        {
            // Recounts every child on each fulfilled event. With 3 children of which 2 are
            // fulfilled, 2 != 3 and nothing happens; the third child's event makes it 3 == 3.
            if (Conditions.Count(each => each.Fulfilled) == Conditions.Count())
            {
                Fulfilled = true;
            }
        }

        void condition_OnProgress(object sender, ConditionEventArgs args)
        {
           
        }
        
        public override void InitParam(GalsaNia.Core.Resources.IGraphSerializer param)
        {
            
        }
    }
}
