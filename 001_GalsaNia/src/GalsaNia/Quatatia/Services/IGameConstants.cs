namespace GalsaNia.Quatatia.Services
{
   /// <summary>
   /// GetNumber takes a string key; call HasKey first where the key may be absent.
   /// </summary>
   public interface IGameConstants
   {
      /// <summary>
      /// Get a given Number from GamesConstants referenced by key.
      /// </summary>
      /// <param name="key">Key.</param>
      float GetNumber(string key);

      /// <summary>
      /// Returns true if a given entry of the given game designs exists.
      /// Returns false if there is no entry.
      /// </summary>
      /// <param name="key">Key.</param>
      bool HasKey(string key);
   }
}
