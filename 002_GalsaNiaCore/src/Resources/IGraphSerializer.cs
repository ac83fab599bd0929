using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// One node of a data graph (a manifest or config section): a name, attributes, text and child
    /// nodes. The name "*" matches a child of any name.
    /// </summary>
    public interface IGraphSerializer
    {
        string Name { get; }

        /// <summary>
        /// The node's text; setting it replaces the node's content.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// The attribute's value, or defaultValue when the node has no such attribute.
        /// </summary>
        string GetAttribute(string name, string defaultValue = null);

        bool HasAttribute(string name);

        /// <summary>
        /// The index-th child of that name, or null when there is none.
        /// </summary>
        IGraphSerializer GetChildNode(string name, int index = 0);

        /// <summary>
        /// The children of that name in document order; all children when no name is given.
        /// </summary>
        IEnumerable<IGraphSerializer> GetChildNodes(string name = "*");

        /// <summary>
        /// Appends a new, empty child of that name and returns it.
        /// </summary>
        IGraphSerializer CreateChildNode(string name);
    }
}
