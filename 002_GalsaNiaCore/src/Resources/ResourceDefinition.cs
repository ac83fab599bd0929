namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// One entry of the manifest's resources section:
    /// &lt;resource name="..." type="..." path="..." lowMem="true"/&gt;. The type picks the handler,
    /// the path is where the data is loaded from (the name when absent). A lowMem resource is small
    /// enough to load even when memory is short.
    /// </summary>
    public class ResourceDefinition
    {
        public string name;
        public string type;
        public string path;
        public bool lowMem;
    }
}
