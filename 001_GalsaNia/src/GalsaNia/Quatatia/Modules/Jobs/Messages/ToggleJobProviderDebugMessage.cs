/*
 * A message carrying only its sender; JobProviderRegistry's OnToggleDebugView takes this type.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Jobs.Messages
{
	public class ToggleJobProviderDebugMessage : MessageBase
	{
		public ToggleJobProviderDebugMessage(object sender) : base(sender)
		{
		}
	}
}
