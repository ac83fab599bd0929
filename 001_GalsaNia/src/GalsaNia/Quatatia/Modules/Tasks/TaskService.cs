/*
 * Client-side wrapper for the remote Tasks service. Each public method builds a web message, lets
 * its JSON call prepare it with any arguments, and queues it with the remote services. The typed
 * UpJsonCall fields carry each call's response type and are exposed as public fields.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskService : BaseService
    {
        public UpJsonCall<GetTasksResponse> getTasks;
        public UpJsonCall<List<UserTaskAndProgress>> getUserTasksAndProgress;
        public UpJsonCall<EvaluateUserTaskResponse> evaluateUserTask;
        public UpJsonCall<List<VOUserMiniTask>> generateTask;

        public TaskService(IRemoteServices remoting)
            : base(remoting, "Tasks")
        {
            // Each call is created once per service instance and reused by every request of its
            // kind.
            getTasks = new UpJsonCall<GetTasksResponse>(this, "getTasks");
            getUserTasksAndProgress = new UpJsonCall<List<UserTaskAndProgress>>(this, "getUserTasksAndProgress");
            evaluateUserTask = new UpJsonCall<EvaluateUserTaskResponse>(this, "evaluateUserTask");
            generateTask = new UpJsonCall<List<VOUserMiniTask>>(this, "generateTask");
        }

        public void GetTasks()
        {
            WebMessage w = RemoteServices.CreateMessage();
            getTasks.PrepareMessage(w);
            RemoteServices.QueueMessage(getTasks, w);
        }

        public void GetUserTasksAndProgress()
        {
            var w = RemoteServices.CreateMessage();
            getUserTasksAndProgress.PrepareMessage(w);
            RemoteServices.QueueMessage(getUserTasksAndProgress, w);
        }

        public void EvaluateUserTask(int id)
        {
            var w = RemoteServices.CreateMessage();
            // Sends the task id with a second argument fixed at 0.
            evaluateUserTask.PrepareMessage(w, id, 0);
            RemoteServices.QueueMessage(evaluateUserTask, w);
        }

        public void GenerateTask()
        {
            var w = RemoteServices.CreateMessage();
            // Sends a single argument fixed at 0.
            generateTask.PrepareMessage(w, 0);
            RemoteServices.QueueMessage(generateTask, w);
        }
    }
}
