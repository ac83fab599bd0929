namespace GalsaNia.Quatatia.User
{
   /// <summary>
   /// Progress within a level is (Xp - CurrentLevelXp) / (NextLevelXp - CurrentLevelXp); e.g. 150
   /// between 100 and 300 gives 25%.
   /// </summary>
   public interface ILevel
   {
      /// <summary>
      /// Gets the user level.
      /// </summary>
      int Level
      {
         get;
      }
      
      /// <summary>
      /// Gets the total xp of the user.
      /// </summary>
      long Xp
      {
         get;
      }
      
      /// <summary>
      /// Gets the minimal xp needed to obtain the current level.
      /// </summary>
      long CurrentLevelXp
      {
         get;
      }
      
      /// <summary>
      /// Gets the next level up xp goal.
      /// </summary>
      long NextLevelXp
      {
         get;
      }
   }
}
