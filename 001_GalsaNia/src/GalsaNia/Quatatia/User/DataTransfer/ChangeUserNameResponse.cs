/*
 * Holds the reply to a user name change: the resulting name, a success flag, and a State string
 * with two known values defined as constants.
 */
namespace GalsaNia.Quatatia.User.DataTransfer
{
    public class ChangeUserNameResponse
    {
        public const string CHANGE_NAME_STATE_USER_EXISTS = "user_exists";
        public const string CHANGE_NAME_STATE_SAME_NAME = "same_name";

        public string Username { get; set; }

        public bool Success { get; set; }

        public string State { get; set; }
    }
}
