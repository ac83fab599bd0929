/*
 * Element node wrapper that can attach attribute nodes and look up namespace prefixes.
 */
namespace Newtonsoft.Json.Converters {
  internal interface IXmlElement : IXmlNode
  {
    void SetAttributeNode(IXmlNode attribute);

    string GetPrefixOfNamespace(string namespaceURI);
  }
}
