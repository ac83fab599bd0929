/*
 * Defines the three calls of the tasks remote service and queues requests for them. Each call
 * object is created once in the constructor with its method name, and StoryTaskManager receives
 * results through its OnComplete and OnError events. Each public method builds a new message, lets
 * the call fill in its arguments and queues it, so results arrive later through those events
 * rather than as return values.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{    
    public class StoryTaskService : BaseService
    {
        public UpJsonCall<GetStoryTasksInfoResponse> getStoryTasksInfo;
        public UpJsonCall<EvaluateUserStorySubTaskResponse> evaluateUserStorySubTask;
        public UpJsonCall<StoryTaskReadResponse> storyTaskRead;

        /// <summary>
        /// All three calls go to the service named tasks, which is passed to the base class.
        /// </summary>
        public StoryTaskService(IRemoteServices remoting) 
        : base(remoting, "tasks")
        {
            getStoryTasksInfo = new UpJsonCall<GetStoryTasksInfoResponse>(this, "getStoryTasksInfo");
            evaluateUserStorySubTask = new UpJsonCall<EvaluateUserStorySubTaskResponse>(this, "evaluateUserStorySubTask");
            storyTaskRead = new UpJsonCall<StoryTaskReadResponse>(this, "storyTaskRead");
        }


        public void GetStoryTasksInfo()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getStoryTasksInfo.PrepareMessage(message);
            RemoteServices.QueueMessage(getStoryTasksInfo, message);
        }

        /// <summary>
        /// Takes a user subtask id; the manager finds the matching subtask in the reply through
        /// UserStorySubTaskId.
        /// </summary>
        public void EvaluateUserStorySubTask(int subTaskId)
        {
            WebMessage message = RemoteServices.CreateMessage();
            evaluateUserStorySubTask.PrepareMessage(message, subTaskId);
            RemoteServices.QueueMessage(evaluateUserStorySubTask, message);
        }


        /// <summary>
        /// Takes a story task id, not a subtask id.
        /// </summary>
        public void StoryTaskRead(int taskId)
        {
            WebMessage message = RemoteServices.CreateMessage();
            storyTaskRead.PrepareMessage(message, taskId);
            RemoteServices.QueueMessage(storyTaskRead, message);
        }
    }
}
