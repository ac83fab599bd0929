/*
 * Maps cells to sets of job providers. Modules add and remove providers per cell, and callers ask
 * for the nearest provider of a given job type by Manhattan distance. A debug toggle publishes the
 * cells that hold providers, or an empty set to clear the display.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Jobs.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using System.Linq;

using System;
namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class JobProviderRegistry : IJobProviderRegistry
	{
		Dictionary<Cell, HashSet<IJobProvider>> _registry;
		
		bool _debugActive;
		
		public JobProviderRegistry()
		{
			_registry = new Dictionary<Cell, HashSet<IJobProvider>>();
			_debugActive = false;
		}
		
		/// <summary>
		/// Each message flips the state, alternating between publishing the cells that have at
		/// least one provider and publishing an empty set.
		/// </summary>
		void OnToggleDebugView(ToggleJobProviderDebugMessage msg)
		{
			if(!_debugActive) {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(
					new ShowInvalidCellsMessage(this, _registry.Keys.Where(key => _registry[key] != null && _registry[key].Count > 0))
				);
				_debugActive = true;
			}
			else {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(
					new ShowInvalidCellsMessage(this, System.Linq.Enumerable.Empty<Cell>())
				);
				_debugActive = false;
			}
		}
		
		#region IJobProviderRegistry implementation
		public void RegisterJobProviderAt(IJobProvider provider, Cell cell)
		{
			if(!_registry.ContainsKey(cell))
				_registry[cell] = new HashSet<IJobProvider>();
			_registry[cell].Add(provider);
		}
		
		public void DeregisterJobProviderFrom(IJobProvider provider, Cell cell)
		{
			if(_registry.ContainsKey(cell)) {
				// The key stays in the dictionary even after its set becomes empty.
				_registry[cell].Remove(provider);
			}
		}
		
		public IEnumerable<Cell> GetCellsWithJobProviders()
		{
			// The keys can include cells whose provider sets have emptied after removals.
			return _registry.Keys;
		}
		
		public IEnumerable<IJobProvider> GetJobProvidersAt(Cell cell)
		{
			return _registry.ContainsKey(cell) ? _registry[cell] : Enumerable.Empty<IJobProvider>();
		}

		public KeyValuePair<Cell, IJobProvider> GetNearestJobProvider(Cell cell, JobType jobType)
		{
			KeyValuePair<Cell, IJobProvider> nearest = new KeyValuePair<Cell, IJobProvider>(null, null);
			// If no cell has a provider offering the job type, the result has both a null key and
			// a null value.
			int distance = 99999999;

			foreach(var keyValue in _registry)	{

				var jp = getJobProviderOfType(keyValue.Value, jobType);

				// Because the comparison is strict, a tie keeps whichever cell came first in
				// dictionary order. For example, source (2,3) and target (5,1) are 3 + 2 = 5
				// apart.
				if(GetDistanceToCell(cell, keyValue.Key) < distance && jp != null) {
					nearest =  new KeyValuePair<Cell, IJobProvider>(keyValue.Key, jp);
					distance = GetDistanceToCell(cell, keyValue.Key);
				}
			}

			return nearest;
		}
		#endregion

		private int GetDistanceToCell(Cell source, Cell target)
		{
			int distanceX = Math.Abs(source.X - target.X);
			int distanceY = Math.Abs(source.Y - target.Y);

			return distanceX + distanceY;
		}

		
		
		IJobProvider getJobProviderOfType(IEnumerable<IJobProvider> registryNode, JobType jobType)
		{
			// Returns the first matching provider in HashSet order, or null if none offers the
			// job.
			return registryNode.Where (provider => provider.HasJob (jobType)).FirstOrDefault ();
		}
	}
}
