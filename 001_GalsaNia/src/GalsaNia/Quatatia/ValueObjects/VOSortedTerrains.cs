/*
 * Two-level integer-keyed dictionary of terrain entries, each holding a prototype_id.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using System.Collections.Generic;

    public class VOTerrainEntry
    {
        public int prototype_id { get; set; }        
    }

    public class VOSortedTerrains : Dictionary<int, Dictionary<int, VOTerrainEntry>>
    {
    }        
}
