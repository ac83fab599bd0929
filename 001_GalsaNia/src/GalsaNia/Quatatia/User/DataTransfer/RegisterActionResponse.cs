/*
 * Holds the username and password values of a register action response.
 */
namespace GalsaNia.Quatatia.User.DataTransfer
{
    public class RegisterActionResponse
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
