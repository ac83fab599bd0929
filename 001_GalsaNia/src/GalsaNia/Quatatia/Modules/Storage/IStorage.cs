/*
 * Exposes a read-only integer Space for a storage.
 */
namespace GalsaNia.Quatatia.Modules.Storage
{
    public interface IStorage
    {
        int Space { get; }
    }
}
