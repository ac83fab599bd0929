/*
 * Four ordered happiness levels, numbered from SAD at zero up to VERY_HAPPY at three.
 */
namespace Galsania.Quatatia.Park
{
   public enum Happyness
   {
      SAD           = 0,
      NEUTRAL       = 1,
      HAPPY         = 2,
      VERY_HAPPY    = 3
   }
}
