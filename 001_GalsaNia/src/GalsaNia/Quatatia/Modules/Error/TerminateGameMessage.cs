/*
 * Bus message asking the game to terminate, with an error type and an optional web error; the
 * two-argument constructor leaves Error null.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Error
{
	public class TerminateGameMessage : MessageBase
	{
		public TerminateGameMessage (object sender, TerminateError type, WebError error) : base (sender)
		{
			ErrorType = type;
			this.Error = error;
		}

		public TerminateGameMessage (object sender, TerminateError type) : base (sender)
		{
			ErrorType = type;
		}

		public WebError Error { get; set; }

		public TerminateError ErrorType { get; set; }
	}
}
