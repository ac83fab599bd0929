/*
 * A bus message that carries the start-data response; the payload is set once in the constructor
 * and is read-only afterwards.
 */
using GalsaNia.Core.Messages;
namespace Galsania.Quatatia.Modules.StartData.Messages
{
	public class StartDataMessage : MessageBase
	{

		public StartDataMessage(object sender, DataTransfer.GetStartDataResponse startData) : base(sender)
		{
			StartData = startData;
		}

		public DataTransfer.GetStartDataResponse StartData { get;  private set; }
	}

}
