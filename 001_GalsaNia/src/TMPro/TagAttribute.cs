/*
 * Locates a tag attribute by its start index and length, together with its hash code.
 */
namespace TMPro {
  public struct TagAttribute
  {
    public int startIndex;

    public int length;

    public int hashCode;
  }
}
