/*
 * Marks which side of a character the caret sits on, or None.
 */
namespace TMPro
{
  public enum CaretPosition
  {
    None,
    Left,
    Right
  }
}
