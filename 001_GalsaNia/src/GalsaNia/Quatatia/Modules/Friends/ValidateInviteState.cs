/*
 * Lists invite validation outcomes with fixed values 0 to 11, from New to Friendfeature.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum ValidateInviteState
    {
        New = 0,
        Email = 1,
        Unknown = 2,
        User = 3,
        Accepted = 4,
        Deleted = 5,
        Amount = 6,
        Occupied = 7,
        Blocked = 8,
        ConnectionError = 9,
        Invite = 10,
        Friendfeature = 11
    }
}
