/*
 * Chooses the span a texture is mapped across: character, line, paragraph, or matched to aspect.
 */
namespace TMPro {
  public enum TextureMappingOptions
  {
    Character,
    Line,
    Paragraph,
    MatchAspect,
  }
}
