namespace GalsaNia.Core.Resources
{
    public interface IGraphSerializerFactory
    {
        /// <summary>
        /// A graph read from data; with no data, a new empty graph whose root is named rootName.
        /// </summary>
        IGraphSerializer CreateSerializer(string rootName, string data);
    }
}
