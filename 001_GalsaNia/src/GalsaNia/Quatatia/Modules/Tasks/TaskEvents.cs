/*
 * Both task event delegates share one signature: a sender plus TaskEventArgs.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public delegate void TaskFullfilled(object sender, TaskEventArgs args);
    public delegate void TaskProgress(object sender, TaskEventArgs args);
}
