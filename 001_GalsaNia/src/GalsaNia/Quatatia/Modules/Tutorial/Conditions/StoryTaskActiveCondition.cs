/*
 * Advances when a named story task becomes available. Init adds 1 if the task is already among the
 * unlocked tasks, and each later task-received message with that name adds 1 more.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class StoryTaskActiveCondition : TutorialCondition
    {
        private IStoryTaskManager _storyTaskManager;
        
        private string _taskName;

        public StoryTaskActiveCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
            // Resolved in the constructor, so the story task service has to exist before this
            // condition is created.
            _storyTaskManager = ServiceLocator.Instance.GetService<IStoryTaskManager>();
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "storyTask")
                _taskName = param.GetAttribute("value", string.Empty);
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<StoryTaskReceivedMessage>(OnStoryTaskReceived));
            if (_storyTaskManager.GetUnlockedTasks().Any(e=>e.Task.Name == _taskName))
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }
        
        private void OnStoryTaskReceived(StoryTaskReceivedMessage msg)
        {
            if (msg.Task.Name == _taskName)
            {
                Progress++;
            }
        }
    }
}
