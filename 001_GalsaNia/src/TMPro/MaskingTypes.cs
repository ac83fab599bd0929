/*
 * Masking options; MaskOff, MaskHard and MaskSoft are fixed at zero, one and two.
 */
namespace TMPro
{
  public enum MaskingTypes
  {
    MaskOff = 0,
    MaskHard = 1,
    MaskSoft = 2,
  }
}
