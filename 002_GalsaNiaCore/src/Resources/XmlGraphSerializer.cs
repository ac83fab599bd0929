/*
 * Wraps an XElement as a graph node, reading name, attributes, text and children straight from the
 * element, so a wrapper holds no state of its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// A graph node over an XML element. Nodes share the element, so a child created through one
    /// node is seen through every node of the same element.
    /// </summary>
    public class XmlGraphSerializer : IGraphSerializer
    {
        private const string AnyName = "*";
        private readonly XElement _element;

        public XmlGraphSerializer(XElement element)
        {
            _element = element;
        }

        public string Name
        {
            // Only the local part of the name is given, without any namespace.
            get { return _element.Name.LocalName; }
        }

        public string Text
        {
            get { return _element.Value; }
            // XElement.Value does not take null, so null is stored as empty text; setting Value
            // also removes the element's child elements.
            set { _element.Value = value ?? string.Empty; }
        }

        public string GetAttribute(string name, string defaultValue = null)
        {
            var attribute = _element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        public bool HasAttribute(string name)
        {
            return _element.Attribute(name) != null;
        }

        public IGraphSerializer GetChildNode(string name, int index = 0)
        {
            // The index counts only children of that name: GetChildNode("resource", 2) skips two
            // of them and returns the third, or null when there are fewer than three.
            return GetChildNodes(name).Skip(index).FirstOrDefault();
        }

        public IEnumerable<IGraphSerializer> GetChildNodes(string name = AnyName)
        {
            var children = name == AnyName ? _element.Elements() : _element.Elements(name);
            // ToList takes a snapshot with new wrappers, so children added while the caller loops
            // over the result are not visited.
            return children.Select(each => (IGraphSerializer)new XmlGraphSerializer(each)).ToList();
        }

        public IGraphSerializer CreateChildNode(string name)
        {
            var child = new XElement(name);
            _element.Add(child);
            return new XmlGraphSerializer(child);
        }

        public override string ToString()
        {
            return _element.ToString();
        }
    }
}
