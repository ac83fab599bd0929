/*
 * Render is 255, with every bit of one byte set, while DontRender is zero.
 */
namespace TMPro
{
  public enum TextRenderFlags
  {
    DontRender = 0,
    Render = 255,
  }
}
