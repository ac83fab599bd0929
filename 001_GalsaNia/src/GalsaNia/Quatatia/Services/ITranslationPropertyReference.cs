using System.Collections.Generic;

namespace GalsaNia.Quatatia.Services
{
   /// <summary>
   /// Contract to implement regarding localization concerns.
   /// Intended to allow automated dynamic translation of reflected
   /// fields and properties.
   /// </summary>
   public interface ITranslationPropertyReference
   {
      /// <summary>
      /// Should return the translation key.
      /// </summary>
      string getKey();

      /// <summary>
      /// Should return a Dictionary of available translation tokens.
      /// These tokens are dynamically applied on translation and act
      /// as placeholders for non-translatable values.
      /// </summary>
      Dictionary<string, string> getTokens();

      /// <summary>
      /// Should assign the resulting translation according the implementers context.
      /// </summary>
      void translateProperty ( string translation );
   }
}
