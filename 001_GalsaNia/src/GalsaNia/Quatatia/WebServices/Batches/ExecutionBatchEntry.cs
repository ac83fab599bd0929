/*
 * Holds one queued server action, either as a single prepared data dictionary or as an action name
 * with a list of per-object data instances, selected by UseMultipleDataInstances.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Input.Scripts;

namespace Galsania.Quatatia.WebServices.Batches
{
	public class ExecutionBatchEntry
	{
		public IExecutionBatchTarget Target;
		public int CellX;
		public int CellY;
		public bool UseMultipleDataInstances;
		public Dictionary<string, object> Data;
		public string Action;
		public List<Dictionary<string, object>> DataInstances;

		public IServerDataChangeConfirm ServerConfirmation;

		/// <summary>
		/// Multi form builds a new {"action", "instances"} dictionary around the shared instances
		/// list; single form returns Data itself.
		/// </summary>
		public Dictionary<string, object> GetServerCallOutput()
		{
			if (UseMultipleDataInstances) {
				return new Dictionary<string, object> {
					{"action", Action},
					{"instances", DataInstances}
				};
			}
			return Data;
		}
	}
}
