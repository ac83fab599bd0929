/*
 * Two-level integer-keyed dictionary whose leaf entries each hold a prototype_id.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using System.Collections.Generic;

    public class VOPathEntry
    {
        public int prototype_id { get; set; }        
    }

    public class VOSortedPaths : Dictionary<int, Dictionary<int, VOPathEntry>>
    {
    }        
}
