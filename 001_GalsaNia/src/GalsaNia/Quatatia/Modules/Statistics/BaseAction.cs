/*
 * Serves as the base for action records: a string-keyed map of integer counts, one record per
 * entity id.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Statistics
{
    public abstract class BaseAction : Dictionary<string, int>
    {
        protected BaseAction()
        {
        }
    }
}
