/*
 * A bus message carrying the Type of a popup that was opened; the type is set once, in the
 * constructor.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
	public class PopupOpenedMessage : MessageBase
	{
		public PopupOpenedMessage(object sender, Type popupType) : base(sender)
		{
			this.PopupType = popupType;
		}
		
		public Type PopupType { get; private set; }
	}
}
