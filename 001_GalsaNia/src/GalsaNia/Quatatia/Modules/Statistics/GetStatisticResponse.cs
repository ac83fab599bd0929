/*
 * Holds one statistic entry: a task type, a field name and a float value, all settable.
 */
namespace GalsaNia.Quatatia.Modules.Statistics
{
    public class GetStatisticResponse
    {
        public GetStatisticResponse()
        {
        }

        public string TaskType { get; set; }

        public string Field { get; set; }

        public float Value { get; set; }
    }
}
