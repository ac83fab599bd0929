using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    /// <summary>
    /// Completes when the named story task is done, checked at activation and on later task
    /// messages.
    /// </summary>
    public class StoryTaskDoneCondition : TutorialCondition
    {
        StoryTaskInfo _taskInfo;

        public StoryTaskDoneCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "storyTask")
            {
                var taskName = param.GetAttribute("value", string.Empty);
                // The task is resolved when the parameter is read, so it must already be unlocked
                // then; otherwise the field stays null and later reads throw.
                _taskInfo = ServiceLocator.Instance.GetService<IStoryTaskManager>().GetUnlockedTasks().FirstOrDefault((e) => e.Task.Name == taskName);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<StoryTasksReceivedMessage>(OnStoryTasksReceived));
            Subscribed(_bus.Subscribe<StoryTaskDoneMessage>(OnStoryTaskDone));
            // Counts the task as done at activation when all its sub tasks are finished; an empty
            // sub task list also counts.
            if (_taskInfo.SubTasks.All(each => each.IsFinished()))
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }

        private void OnStoryTasksReceived(StoryTasksReceivedMessage msg)
        {
            // Adds one on every task list received while the task is done, so progress may exceed
            // the target.
            if (ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskDone(_taskInfo.Task.Id))
            {
                Progress++;
            }
        }

        private void OnStoryTaskDone(StoryTaskDoneMessage msg)
        {
            if (ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskDone(_taskInfo.Task.Id))
                Progress++;
        }
    }
}
