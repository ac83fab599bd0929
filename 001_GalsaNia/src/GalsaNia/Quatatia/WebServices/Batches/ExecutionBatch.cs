/*
 * Collects server actions in a queue and hands them off in groups once the queue reaches a size
 * threshold. Entries are added either as single prepared dictionaries or merged by action name
 * into multi-instance entries. Each add, and each Reset or Resume, calls CheckExecutionBatch,
 * which runs Execute when not paused and the queue holds at least the batch size. Execute moves
 * the queued list into ExecutingBatch, builds one output dictionary per entry and passes them to
 * ExecutionDelegate. While ExecutingBatch is non-null no further batch starts, until Reset or
 * DeInitialize clears it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Input.Scripts;

namespace Galsania.Quatatia.WebServices.Batches
{
	public class ExecutionBatch
	{
		/// <summary>
		/// Stays null until the first add and again after each hand-off, so every add path calls
		/// InitQueuedBatch first.
		/// </summary>
		private List<ExecutionBatchEntry> _queuedBatch;
		/// <summary>
		/// The batch in flight; while it is non-null, Execute does nothing and new entries keep
		/// queueing.
		/// </summary>
		public  List<ExecutionBatchEntry> ExecutingBatch;

		public delegate void VoidDelegate(ExecutionBatch batch,
		                                  List<Dictionary<string, object>> serverCallOutpit);

		/// <summary>
		/// Execute invokes this without a null check, so it has to be assigned before the queue can
		/// reach the batch size.
		/// </summary>
		public VoidDelegate ExecutionDelegate;

		/// <summary>
		/// Trigger threshold: with size 3, the third queued entry makes CheckExecutionBatch call
		/// Execute.
		/// </summary>
		private int _batchSize;

		private bool _paused;

		public readonly string Id;

		public ExecutionBatch(int size, string id)
		{
			//	Base constructor: prepare batch object
			_batchSize = size;
			Id         = id;
		}

		// Add action settings for batch
		public void AddBatchActionForEntity(IExecutionBatchTarget target, int cellX,
		                                    int cellY, Dictionary<string, object> data,
		                                    IServerDataChangeConfirm confirmation = null)
		{
			// Single-data entry: Action stays null, so AddEntityToMultiBatchAction never merges
			// into it.
			var entry = new ExecutionBatchEntry();
			entry.Target              = target;
			entry.CellX               = cellX;
			entry.CellY               = cellY;
			entry.Data                = data;
			entry.UseMultipleDataInstances = false;
			entry.ServerConfirmation  = confirmation;
			AddBatchAction(entry);
		}

		public void AddEntityToMultiBatchAction(IExecutionBatchTarget target,
		                                        string action, int id, Dictionary<string, object> data = null)
		{
			if (_queuedBatch == null)
				InitQueuedBatch();

			if (data == null) {
				data = new Dictionary<string, object>();
			}

			// Writes into the caller's dictionary; Dictionary.Add throws if it already holds an
			// "id" key.
			data.Add("id", id);

			bool hasEntry = false;
			// Merges into the first queued entry with the same action, whatever its target, so one
			// server action carries many instances. Example: two calls with action "move", ids 4
			// and 7, give one entry whose instances list holds both dictionaries.
			foreach(var entry in _queuedBatch) {
				if (entry.Action == action) {
					entry.DataInstances.Add(data);
					hasEntry = true;
					break;
				}
			}

			if (!hasEntry) {
				//if no matching entry exists, add new entry
				var newEntry = new ExecutionBatchEntry();
				newEntry.Target                = target;
				// The cell is read from the target's entity at queue time.
				newEntry.CellX                 = target.GetEntity().Spatial.Cell.X;
				newEntry.CellY                 = target.GetEntity().Spatial.Cell.Y;
				newEntry.Action                = action;
				newEntry.UseMultipleDataInstances = true;
				newEntry.DataInstances         = new List<Dictionary<string, object>>() { data };
				
				_queuedBatch.Add(newEntry);
			}

			// May start execution at once if this add filled the batch.
			CheckExecutionBatch();
		}

		public void AddBatchAction(ExecutionBatchEntry newEntry)
		{
			if (_queuedBatch == null)
				InitQueuedBatch();

			_queuedBatch.Add(newEntry);

			CheckExecutionBatch();
		}

		public void Execute()
		{
			//	Begins execution, if possible
			if (ExecutingBatch == null && _queuedBatch != null && _queuedBatch.Count > 0) {
				//	Copy over queued batch
				ExecutingBatch = _queuedBatch;
				// Clearing this lets later adds start a fresh list instead of changing the batch
				// being executed.
				_queuedBatch   = null;

				//	Calculate action data
				var serverCallOutput = new List<Dictionary<string, object>>();
				for (var i = 0; i < ExecutingBatch.Count; i++) {
					serverCallOutput.Add(ExecutingBatch[i].GetServerCallOutput());
				}

				// Output order matches ExecutingBatch order, one dictionary per entry.
				ExecutionDelegate(this, serverCallOutput);
			}
		}

		public void DeInitialize()
		{
			// Drops both the queued and the executing entries; nothing is sent.
			ExecutingBatch = null;
			_queuedBatch   = null;
		}

		public void Reset()
		{
			ExecutingBatch = null;
			// Entries queued while the previous batch ran may already fill a batch, so the check
			// runs straight away.
			CheckExecutionBatch();
		}

		private void InitQueuedBatch()
		{
			_queuedBatch = new List<ExecutionBatchEntry>();
		}

		private void CheckExecutionBatch()
		{
			// Example: size 5 with 7 queued and not paused executes all 7 together, not just 5.
			if (!_paused && _queuedBatch != null && _queuedBatch.Count >= _batchSize) {
				Execute();
			}
		}

		public void Pause()
		{
			_paused = true;
		}

		public void Resume()
		{
			_paused = false;
			// Catches up on a batch that filled while paused.
			CheckExecutionBatch();
		}
	}
}
