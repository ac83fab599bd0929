/*
 * Chooses how text that does not fit its area is handled, from simple overflow to paging.
 */
namespace TMPro {
  public enum TextOverflowModes
  {
    Overflow,
    Ellipsis,
    Masking,
    Truncate,
    ScrollRect,
    Page
  }
}
