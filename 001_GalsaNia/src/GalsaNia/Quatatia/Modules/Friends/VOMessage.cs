/*
 * Friend message record implementing IFriendMessage. Correspondent gives the other party: the
 * sender for messages in the inbox and the receiver for every other message box value.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Services;
using System;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class VOMessage : IFriendMessage
	{
		public VOMessage () {}

		public int Id { get; set; }
		public string Sender { get; set; }
		public FriendMessageState Type { get; set; }	
		public DateTime Created { get; set; }
		public string Title { get; set; }
		public string Data { get; set; }
		public string Receiver { get; set; }
		public MessageBoxType MessageBox { get; set; }

		public string Correspondent
		{
			get
			{
				return MessageBox == MessageBoxType.Inbox? Sender : Receiver;
			}
		}
	}
}
