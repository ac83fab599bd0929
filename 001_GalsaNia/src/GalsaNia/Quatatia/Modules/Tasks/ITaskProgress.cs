/*
 * Computes a task's progress as a float on demand.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface ITaskProgress
    {
        float CalcProgress();
    }
}
