/*
 * Bus message carrying a GetCompleteParkOfUserResponse; Response has a public setter, so receivers
 * may replace it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class ParkMessage : MessageBase
    {
        public ParkMessage(object sender, GetCompleteParkOfUserResponse response) : base(sender)
        {
            Response = response;
        }

        public GetCompleteParkOfUserResponse Response { get; set; }
    }
}
