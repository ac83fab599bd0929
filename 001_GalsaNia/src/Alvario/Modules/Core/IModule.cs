namespace Alvario.Modules.Core
{
   /// <summary>
   /// Base interface for AlvarioModule
   /// </summary>
   public interface IModule 
   {
      /// <summary>
      /// Called after Module is registered at framework. Use it instead of constructor.
      /// </summary>
      void OnRegister ();

      /// <summary>
      /// Called when game received "initialize" event. That means native gamecore has loaded and response arrived
      /// on JS side.
      /// </summary>
      void OnGameInitialized ();

      /// <summary>
      /// Frees the resources. Unregisters from callbacks. Stops coroutine.
      /// </summary>
      void Dispose ();
   }
}
