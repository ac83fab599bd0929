/*
 * Generic payment messages keyed by response type. The success message carries the response, while
 * the performed and fail messages carry only the sender, so only the type argument tells them
 * apart.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Payment.Messages
{
	public class PaymentSuccessMessage<TResponse> : MessageBase
		where TResponse : PaymentResponse
	{
		public PaymentSuccessMessage(object sender, TResponse response) : base(sender)
		{
			Response = response;
		}

		public TResponse Response { get; set; }
	}

    public class PaymentPerformedMessage<TResponse> : MessageBase
        where TResponse : PaymentResponse
    {
        public PaymentPerformedMessage(object sender) : base(sender)
        {
        }
    }

    public class PaymentFailMessage<TResponse> : MessageBase
		where TResponse : PaymentResponse
	{
		public PaymentFailMessage(object sender) : base(sender)
		{
		}
	}
}
