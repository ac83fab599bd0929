/*
 * Advances when a named story task is done. The task info is looked up among unlocked tasks in
 * InitParam. While it is still missing, ResolveTask looks it up again and caches the first
 * non-null result. Init counts the task as done when all its subtasks are finished, while the two
 * message handlers ask the manager's IsStoryTaskDone instead.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class StoryTaskDoneCondition : TutorialCondition
    {
        StoryTaskInfo _taskInfo;
        string _taskName;

        private StoryTaskInfo ResolveTask()
        {
            // A null lookup is not cached, so a task unlocked after InitParam is found on a later
            // call.
            if (_taskInfo == null)
                _taskInfo = ServiceLocator.Instance.GetService<IStoryTaskManager>().GetUnlockedTasks().FirstOrDefault((e) => e.Task.Name == _taskName);
            return _taskInfo;
        }

        public StoryTaskDoneCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "storyTask")
            {
                var taskName = param.GetAttribute("value", string.Empty);
                _taskName = taskName;
                // The task is resolved when the parameter is read if already unlocked; otherwise
                // it is resolved again on activation and on later task messages.
                _taskInfo = ServiceLocator.Instance.GetService<IStoryTaskManager>().GetUnlockedTasks().FirstOrDefault((e) => e.Task.Name == taskName);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<StoryTasksReceivedMessage>(OnStoryTasksReceived));
            Subscribed(_bus.Subscribe<StoryTaskDoneMessage>(OnStoryTaskDone));
            var task = ResolveTask();
            // All returns true for an empty sequence, so a task with no subtasks counts as done
            // here.
            if (task != null && task.SubTasks.All(each => each.IsFinished()))
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }

        private void OnStoryTasksReceived(StoryTasksReceivedMessage msg)
        {
            var task = ResolveTask();
            // Adds 1 on every such message while the task is done, so repeated messages keep
            // raising Progress.
            if (task != null && ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskDone(task.Task.Id))
            {
                Progress++;
            }
        }

        private void OnStoryTaskDone(StoryTaskDoneMessage msg)
        {
            var task = ResolveTask();
            if (task != null && ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskDone(task.Task.Id))
                Progress++;
        }
    }
}
