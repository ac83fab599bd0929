using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace Galsania.Quatatia.WebServices.Batches
{
	/// <summary>
	/// If you would like to get informed about the success of your result,
	/// implement this collection of methods in order to try to prevent most
	/// conflicts as possible.
	/// </summary>
	public interface IExecutionBatchTarget
	{
		/// <summary>
		/// Returns the root element, either FriendZoo or ParkEntity. Holds most of
		/// batch relevant stuff.
		/// </summary>
		GameEntity GetEntity ();

		/// <summary>
		/// Called after the internal handling and revalidation was successfully invoked.
		/// </summary>
		/// <param name="result">Containing a reference to the internal action as well
		/// as it's result.</param>
		void ActionDone (ExecutionBatchResult result);

		/// <summary>
		/// Called if the action is unkown, the local limitation wasn't digit with the
		/// server result or the result wasn't understandable.
		/// </summary>
		/// <param name="result">Containing a reference to the internal action as well
		/// as it's result.</param>
		void ActionFailed (ExecutionBatchResult result);
	}
}
