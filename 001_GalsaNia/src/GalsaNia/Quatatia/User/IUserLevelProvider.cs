/*
 * Exposes the user's level and ways to refresh it or record granted experience.
 */
namespace GalsaNia.Quatatia.User
{
   public interface IUserLevelProvider
   {
      ILevel Level
      {
         get;
      }

      void RefreshLevel();

      void GrantedXp (ReceivedXp xp);

      void GrantedXpLocal (int xp);
   }
}
