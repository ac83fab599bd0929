/*
 * Fulfils when a named tutorial is finished, either already at activation or when a matching
 * TutorialFinishedMessage arrives. The name comes from the "tutorial" parameter, and the target is
 * one.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class TutorialFinishedCondition : TutorialCondition
    {
        private string _tutorialId;

        public TutorialFinishedCondition(int id, IMessageBus bus) : base(id, bus)
        {
            _target = 1;
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty).Equals("tutorial"))
            {
                _tutorialId = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            // Subscribing before the check puts the token in the list, so an immediate fulfilment
            // below also disposes it.
            Subscribed(_bus.Subscribe<TutorialFinishedMessage>(OnTutorialFinished));

            // The manager is fetched from the service locator at activation, so it must be
            // registered by then.
            ITutorialManager tutManager = ServiceLocator.Instance.GetService<ITutorialManager>();

            if (tutManager.IsTutorialFinished(_tutorialId))
            {
                Progress++;
            }          
        }

        protected override void Deinit()
        {
            // intentionally left blank
        }

        private void OnTutorialFinished(TutorialFinishedMessage msg)
        {
            // The message's tutorial Name must equal the configured value exactly.
            if (msg.Tutorial.Name == _tutorialId)
            {
                Progress++;
            }
        }
    }
}
