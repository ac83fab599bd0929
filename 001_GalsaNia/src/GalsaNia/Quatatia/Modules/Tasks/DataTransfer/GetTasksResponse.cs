/*
 * The response is a bare JSON array of mini tasks, hence a List subclass.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.DataTransfer
{
    using System.Collections.Generic;
    public class GetTasksResponse : List<VOMiniTask>
    {
    }
}
