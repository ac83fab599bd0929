namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Knows the resources the manifest defines and loads them by name.
    /// </summary>
    public interface IResourceManager : IGraphLoader
    {
        /// <summary>
        /// The definition of that name, or null when the manifest has none.
        /// </summary>
        ResourceDefinition GetResourceDefinition(string name);

        /// <summary>
        /// Loads the resource's data and hands it to the handler of its type.
        /// </summary>
        void LoadResource(string name);
    }
}
