namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Loading a manifest hands each of its sections to the loader added under the section's name.
    /// </summary>
    public interface IManifestLoader : IGraphLoader
    {
        void AddLoader(string name, IGraphLoader loader);
    }
}
