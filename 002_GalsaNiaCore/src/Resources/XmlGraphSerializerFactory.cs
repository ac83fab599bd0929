/*
 * Builds a lone root element for null or blank data, and otherwise parses the data as XML.
 */
using System.Xml.Linq;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Builds graphs over XML documents.
    /// </summary>
    public class XmlGraphSerializerFactory : IGraphSerializerFactory
    {
        public IGraphSerializer CreateSerializer(string rootName, string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return new XmlGraphSerializer(new XElement(rootName));
            }
            // Here the root's name comes from the data and rootName is not used; malformed XML
            // throws from Parse.
            return new XmlGraphSerializer(XDocument.Parse(data).Root);
        }
    }
}
