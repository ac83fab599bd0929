using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	/// <summary>
	/// Walks the character one path cell at a time towards the nearest cell offering its job type.
	/// Queues nothing when no job is offered, none can be reached, or the character is there.
	/// </summary>
	public class MoveToJobBehaviour : IAgentBehaviour
	{
		private const float Speed = 1.3f;

		private readonly IJobProviderRegistry _jobProviderRegistry;
		private readonly PathNetwork _pathNetwork;
		private readonly JobType _jobType;
		private readonly int _pathGroup;

		public MoveToJobBehaviour(IJobProviderRegistry jobProviderRegistry, PathNetwork pathNetwork, JobType jobType, int pathGroup)
		{
			_jobProviderRegistry = jobProviderRegistry;
			_pathNetwork = pathNetwork;
			_jobType = jobType;
			_pathGroup = pathGroup;
		}

		public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
		{
			if (AnimationJobs.Count > 0)
			{
				return;
			}

			var currentCell = Owner.Spatial.Cell;
			var target = _jobProviderRegistry.GetNearestJobProvider(currentCell, _jobType).Key;
			if (target == null || target == currentCell)
			{
				return;
			}

			var path = _pathNetwork.FindPath(currentCell, target, _pathGroup);
			if (path == null)
			{
				return;
			}

			var nextCell = path.Skip(1).FirstOrDefault();
			if (nextCell != null)
			{
				AnimationJobs.Enqueue(new MoveToJob(new Vector2(nextCell.X, nextCell.Y), Speed, false));
			}
		}
	}
}
