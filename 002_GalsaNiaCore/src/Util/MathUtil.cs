namespace GalsaNia.Core.Util {
  public static class MathUtil {
    /// <summary>
    /// The remainder of value / modulus in 0..modulus-1, also for negative values: -3 mod 2 is 1.
    /// </summary>
    public static int PositiveModulo(int value, int modulus) {
      var remainder = value % modulus;
      return remainder < 0 ? remainder + modulus : remainder;
    }
  }
}
