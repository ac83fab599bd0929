using System.Collections;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Takes a loaded resource of one type into the game. Handle runs as a coroutine.
    /// </summary>
    public interface IResourceTypeHandler
    {
        IEnumerator Handle(ResourceDefinition def, object data);
    }
}
