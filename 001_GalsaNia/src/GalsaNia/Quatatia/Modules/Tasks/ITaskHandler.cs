/*
 * Per-type task builder: from a task type and parameter array it creates the ITask and its
 * ITaskAction, and sets up an image provider for a given ITask.
 */
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;

namespace GalsaNia.Quatatia.Modules.Tasks {
public interface ITaskHandler {
    ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target);

    ITaskAction CreateTaskAction(string taskType, string[] param);

    void CreateImageProvider(ITask iTask, string taskType, string[] param);
}
}
