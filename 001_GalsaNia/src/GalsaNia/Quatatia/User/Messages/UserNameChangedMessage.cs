/*
 * Message wrapping a ChangeUserNameResponse, so receivers can read the new name, the success flag
 * and the state.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User.DataTransfer;

namespace GalsaNia.Quatatia.User.Messages
{
    public class UserNameChangedMessage : MessageBase
    {
        public UserNameChangedMessage(object sender, ChangeUserNameResponse response) : base(sender)
        {
            Response = response;
        }

        public ChangeUserNameResponse Response { get; set; }
    }
}
