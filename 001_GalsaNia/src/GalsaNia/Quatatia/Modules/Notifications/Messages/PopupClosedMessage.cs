/*
 * A bus message carrying the Type of a popup that was closed; the type is set once, in the
 * constructor.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
	public class PopupClosedMessage : MessageBase
	{
		public PopupClosedMessage(object sender, Type popupType) : base(sender)
		{
			this.PopupType = popupType;
		}
		
		public Type PopupType { get; private set; }
	}
}
