/*
 * Per-page record holding the first and last character indices plus the ascender, baseline and
 * descender.
 */
namespace TMPro {
  public struct TMP_PageInfo
  {
    public int firstCharacterIndex;

    public int lastCharacterIndex;

    public float ascender;

    public float baseLine;

    public float descender;
  }
}
