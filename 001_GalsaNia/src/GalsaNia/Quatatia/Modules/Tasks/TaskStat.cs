/*
 * Immutable pair of a task type name and its associated statistic field name, set once in the
 * constructor.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskStat : ITaskStat
    {
        public TaskStat(string taskType, string statField)
        {
            this.TaskType = taskType;
            this.StatField = statField;
        }

        public string TaskType { get; private set; }

        public string StatField { get; private set; }
    }
}
