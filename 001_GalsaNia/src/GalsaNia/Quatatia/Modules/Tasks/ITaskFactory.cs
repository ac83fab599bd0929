/*
 * Creates open or finished tasks from a task string and accepts ITaskHandler registrations.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface ITaskFactory
    {
        ITask CreateTask(string task, float startCount, float startProgress);

        ITask CreateFinishedTask(string task);

        void RegisterTaskHandler(ITaskHandler handler);
    }
}
