/*
 * Pairs a stat field name with a task type string.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface ITaskStat
    {
        string StatField
        {
            get;
        }

        string TaskType
        {
            get;
        }
    }
}
