/*
 * Chooses whether masking offsets are given as percentages or as pixels.
 */
namespace TMPro
{
  public enum MaskingOffsetMode
  {
    Percentage,
    Pixel,
  }
}
