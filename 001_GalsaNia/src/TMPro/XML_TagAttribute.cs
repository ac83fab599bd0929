/*
 * Describes a parsed tag attribute: a name hash plus the value's type, positions, length and hash.
 */
namespace TMPro {
  public struct XML_TagAttribute
  {
    public int nameHashCode;

    public TagType valueType;

    public int valueStartIndex;

    public int valueDecimalIndex;

    public int valueLength;

    public int valueHashCode;
  }
}
