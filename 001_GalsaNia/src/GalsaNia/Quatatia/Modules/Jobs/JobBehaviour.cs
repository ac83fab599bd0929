using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	/// <summary>
	/// Does the jobs offered at the character's cell: each possibility whose job a provider there
	/// offers is taken with its probability, and taking it plays its animation facing the provider,
	/// then does the job with the behaviour's power.
	/// </summary>
	public abstract class JobBehaviour : IAgentBehaviour
	{
		public class JobPossiblity
		{
			public JobType jobType;
			public string animationName;
			public float probability;
		}

		private static readonly System.Random _random = new System.Random();

		private readonly IJobProviderRegistry _jobProviderRegistry;
		private readonly float _power;
		private Cell _lastCell;

		protected JobBehaviour(IJobProviderRegistry jobProviderRegistry, float power)
		{
			_jobProviderRegistry = jobProviderRegistry;
			_power = power;
		}

		protected abstract IEnumerable<JobPossiblity> GetPossibilities();

		/// <summary>
		/// Called once each time the character stands on another cell, before its jobs are chosen.
		/// </summary>
		protected virtual void OnNewCell(GameEntity owner, Cell currentCell)
		{
		}

		protected virtual void OnJobDone(JobType jobType)
		{
		}

		public void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime)
		{
			if (AnimationJobs.Count > 0)
			{
				return;
			}

			var currentCell = Owner.Spatial.Cell;
			if (currentCell != _lastCell)
			{
				_lastCell = currentCell;
				OnNewCell(Owner, currentCell);
			}

			var providers = _jobProviderRegistry.GetJobProvidersAt(currentCell);
			foreach (var possibility in GetPossibilities())
			{
				var jobType = possibility.jobType;
				var provider = providers.FirstOrDefault(each => each.HasJob(jobType));
				if (provider == null || _random.NextDouble() >= possibility.probability)
				{
					continue;
				}

				AnimationJobs.Enqueue(new SpecialAnimationJob(possibility.animationName, provider.GetJobDirection(currentCell), () =>
				{
					provider.DoJob(jobType, _power);
					OnJobDone(jobType);
				}));
				return;
			}
		}
	}
}
