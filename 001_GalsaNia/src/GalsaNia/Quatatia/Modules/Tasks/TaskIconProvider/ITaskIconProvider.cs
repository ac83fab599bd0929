/*
 * Returns an icon name string for a task.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
    public interface ITaskIconProvider
    {
        string GetIconName();
    }
}
