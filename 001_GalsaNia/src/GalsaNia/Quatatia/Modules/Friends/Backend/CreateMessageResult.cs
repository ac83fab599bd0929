/*
 * Lists the outcomes of sending a message. SUCCESS is 1, and each error has its own fixed value
 * from 2 to 8.
 */
namespace GalsaNia.Quatatia.Modules.Friends.Backend
{
    public enum CreateMessageResult
    {
        SUCCESS = 1,
        ERROR_UNKNOWN_RECIPIENT = 2,
        ERROR_DEACTIVATED = 3,
        ERROR_BLOCKED = 4,
        ERROR_CONNECTION_FAULT = 5,
        ERROR_SPAM = 6,
        ERROR_DOUBLE = 7,
        ERROR_IGNORE = 8
    }
}
