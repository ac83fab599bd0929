namespace GalsaNia.Quatatia.User
{
   /// <summary>
   /// Provides neccessary user management functionality.
   /// </summary>
   public interface IUserManager 
   {   
      /// <summary>
      /// Validates the user as well as the device.
      /// </summary>
      /// <param name="deviceId">Device identifier.</param>
      /// <param name="language">Language.</param>
      void Login (string deviceId, string language);
   
      /// <summary>
      /// This login will be executed after the current user
      /// has chosen a custom login, which he had saved earlier.
      /// </summary>
      /// <param name="username">Username.</param>
      /// <param name="password">Unencrypted Password.</param>
      void ValidateLogin (string username, string password);

      /// <summary>
      /// Gets the user.
      /// </summary>
      IUser User
      {
         // Read-only on this contract, yet IUser has setters for Id, Role and Username, so the
         // returned object can still change. Callers that cache fields from it may hold stale
         // values.
         get;
      }
   
      /// <summary>
      /// Validates the version.
      /// </summary>
      /// <param name="GameVersion">Game version.</param>
      void ValidateVersion (System.Version GameVersion);

      /// <summary>
      /// Sets the account data.
      /// </summary>
      /// <param name="username">Username.</param>
      /// <param name="password">Password.</param>
      void SetAccountData (string username, string password);

      /// <summary>
      /// Gets the saved account identifier. The account identifier is non-unique,
      /// but contains the username and the users house level. It's used to inform
      /// previously logged in users about certain statuses. Also this method may
      /// be extended with user-progression.
      /// </summary>
      string GetOriginalAccountIdentifier();

      /// <summary>
      /// Previously saved user account for a devices, can be logged in using this method.
      /// This call rejects login unless we have previously saved account informations.
      /// </summary>
      /// <param name="username">Username.</param>
      /// <param name="password">Password.</param>
      void LoginWithUserdata (string username, string password);

      /// <summary>
      /// Requests to switch the user to the account used before, prior to
      /// this session.
      /// </summary>
      void SwitchToOriginalAccount();

      /// <summary>
      /// Gets the users level object.
      /// </summary>
      ILevel Level
      {
         // Also read-only. IUserLevelProvider exposes an ILevel too, so level data is reachable
         // through either contract; ILevel itself has only getters, so changes come from the
         // implementer.
         get;
      }
   }
}
