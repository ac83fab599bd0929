/*
 * Separates choosing what an agent does from playing it out. A behaviour fills a queue of jobs,
 * and a job offers start, per-frame update and completion checks against an entity's animator,
 * plus the cell it heads for.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Agents
{
	public interface IAgentBehaviour
	{
		/// <summary>
		/// Enqueue needed animation jobs
		/// </summary>
		void FillQueue(Queue<IBehaviourJob> AnimationJobs, GameEntity Owner, float dtime);
	}

	public interface IBehaviourJob
	{
		void Start(GameEntity entity, IAnimator animator);
		bool IsDone(GameEntity entity, IAnimator animator);
		void Update(GameEntity entity, IAnimator animator, float dtime);
		Core.Game.Cell GetJobDirection();
	}
}
