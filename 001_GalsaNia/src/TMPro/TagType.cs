/*
 * Tag value kinds numbered one, two and four, so each uses its own bit and no two overlap.
 */
namespace TMPro {
  public enum TagType
  {
    None = 0,
    NumericalValue = 1,
    StringValue = 2,
    ColorValue = 4,
  }
}
