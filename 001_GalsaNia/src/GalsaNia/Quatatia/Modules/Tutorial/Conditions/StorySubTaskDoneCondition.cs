/*
 * Advances when a named subtask of a named story task is finished. The task name is resolved to an
 * id through the story task manager at activation and again on each story-tasks-received message.
 * That step also checks for a subtask already finished. Subtask-done messages are then matched by
 * that id and the subtask name.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class StorySubTaskDoneCondition : TutorialCondition
    {
        private string _taskName;
        private string _subTaskName;

        /// <summary>
        /// Stays -1 until a task with the configured name is found. Until then, only a subtask
        /// message whose StoryTaskId is -1 would match.
        /// </summary>
        private int _taskId = -1;
        
        private IStoryTaskManager _storyTaskManager;
        
        public StorySubTaskDoneCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "storySubTask")
                _subTaskName = param.GetAttribute("value", string.Empty);
            if (param.GetAttribute("name", string.Empty) == "storyTask")
                _taskName = param.GetAttribute("value", string.Empty);
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<StoryTasksReceivedMessage>(OnStoryTasksReceived));
            Subscribed(_bus.Subscribe<StorySubTaskDoneMessage>(OnStorySubTaskDone));
            // The manager is fetched before the first check because checkStorySubTaskProgress
            // reads it.
            _storyTaskManager = ServiceLocator.Instance.GetService<IStoryTaskManager>();
            checkStorySubTaskProgress();
        }

        private void checkStorySubTaskProgress()
        {
            var storyTask =
                _storyTaskManager.GetStoryTasks().FirstOrDefault(
                    e => 
                    e.Name == _taskName
                );
            if (storyTask != null)
            {
                _taskId = storyTask.Id;
                // Adds 1 when any user subtask with that task id and name is finished. Each later
                // story-tasks-received message repeats this check and can add 1 again.
                if (_storyTaskManager.GetUserStorySubTasks().Count(e=>

                    e.StorySubTask.StoryTaskId == _taskId &&
                    e.StorySubTask.Name == _subTaskName && e.IsFinished()
                    ) > 0
                    )
                {
                    Progress++;
                }
            }
        }

        protected override void Deinit()
        {
        }
        
        private void OnStoryTasksReceived(StoryTasksReceivedMessage msg)
        {
            checkStorySubTaskProgress();
        }
        
        private void OnStorySubTaskDone(StorySubTaskDoneMessage msg)
        {
            // Both the owning task id and the subtask name must match. The id comes from the last
            // successful lookup.
            if (msg.SubTask.StorySubTask.StoryTaskId == _taskId
                && msg.SubTask.StorySubTask.Name == _subTaskName)
            {
                Progress++;
            }
            
        }
    }
}
