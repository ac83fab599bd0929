/*
 * Declares a message between users, with its box, its state and a raw string Data.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum MessageBoxType
    {
        Inbox,
        Outbox
    }

    public interface IFriendMessage
    {
        DateTime Created { get; set; }
        string Data { get; set; }
        int Id { get; set; }
        string Receiver { get; set; }
        string Sender { get; set; }
        string Title { get; set; }
        FriendMessageState Type { get; set; }
        MessageBoxType MessageBox { get; set; }
        /// <summary>
        /// Read-only, unlike Sender and Receiver, which are settable.
        /// </summary>
        string Correspondent { get; }
    }
}
