/*
 * Reply to an executeBatch call: a list of action results and the batch id string.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
	public class ExecuteBatchResponse
	{
		public List<Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult> batch { get; set; }
		public string batch_id { get; set; }
	}
}
