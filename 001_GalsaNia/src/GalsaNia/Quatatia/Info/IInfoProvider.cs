/*
 * Declares one contract: an object that reports information as a string.
 */
namespace Galsania.Quatatia.Info
{
   public interface IInfoProvider
   {
      string GetInfo();
   }
}
