namespace GalsaNia.Quatatia.User
{
   /// <summary>
   /// Role may be Deleted or a Banned value, so checks should not assume an active account.
   /// </summary>
   public interface IUser
   {   
      /// <summary>
      /// Gets or sets the id.
      /// </summary>
      /// <value>The id.</value>
      int Id
      {
         get;
         set;
      }
   
      /// <summary>
      /// Gets or sets the role.
      /// </summary>
      /// <value>The role.</value>
      UserRole Role
      {
         get; 
         set;
      }
   
      /// <summary>
      /// Gets or sets the username.
      /// </summary>
      /// <value>The username.</value>
      string Username
      {
         get; 
         set;
      }
   }
}
