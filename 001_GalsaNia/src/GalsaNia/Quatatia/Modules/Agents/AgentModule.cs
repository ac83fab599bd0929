using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
	/// <summary>
	/// Moves a character by its behaviours: when no job runs, the behaviours are asked in order to
	/// queue jobs, and the first one that queues any wins; the queued jobs then run one after the
	/// other. It plays the jobs' animations on the character's SetAnimator.
	/// </summary>
	public class AgentModule : IGameEntityModule, IAnimator
	{
		private readonly List<IAgentBehaviour> _behaviours;
		private readonly Queue<IBehaviourJob> _jobs = new Queue<IBehaviourJob>();
		private IBehaviourJob _currentJob;

		/// <summary>
		/// Without a colour the character is drawn untinted (white).
		/// </summary>
		public AgentModule(IEnumerable<IAgentBehaviour> behaviours, Color? color)
		{
			_behaviours = behaviours.ToList();
			Color = color ?? Color.white;
			MayMove = true;
		}

		public GameEntity Owner { get; set; }

		public SetAnimator SetAnimator { get; set; }

		public Color Color { get; set; }

		/// <summary>
		/// While false the character stands still: no job is started or advanced.
		/// </summary>
		public bool MayMove { get; set; }

		public IEnumerable<IAgentBehaviour> Behaviours
		{
			get { return _behaviours; }
		}

		public void AddBehaviour(IAgentBehaviour behaviour)
		{
			_behaviours.Add(behaviour);
		}

		/// <summary>
		/// Drops the behaviours and the jobs they queued; the running job is left to finish.
		/// </summary>
		public void RemoveBehaviours()
		{
			_behaviours.Clear();
			_jobs.Clear();
		}

		/// <summary>
		/// Drops the queued jobs and the running one and starts the given job at once.
		/// </summary>
		public void ImmediatelyExecuteJob(IBehaviourJob job)
		{
			_jobs.Clear();
			_currentJob = job;
			_currentJob.Start(Owner, this);
		}

		public void Advance(float dtime)
		{
			if (!MayMove || Owner == null)
			{
				return;
			}

			if (_currentJob == null)
			{
				if (_jobs.Count == 0)
				{
					foreach (IAgentBehaviour behaviour in _behaviours.ToArray())
					{
						behaviour.FillQueue(_jobs, Owner, dtime);
						if (_jobs.Count > 0)
						{
							break;
						}
					}
				}
				if (_jobs.Count == 0)
				{
					return;
				}
				_currentJob = _jobs.Dequeue();
				_currentJob.Start(Owner, this);
			}

			_currentJob.Update(Owner, this, dtime);
			if (_currentJob.IsDone(Owner, this))
			{
				_currentJob = null;
			}
		}

		#region IAnimator implementation

		public bool IsPlaying(string animationName)
		{
			return SetAnimator != null && SetAnimator.ForceAnimation == animationName && !SetAnimator.AnimationFinished;
		}

		/// <summary>
		/// Does nothing until the character has a SetAnimator. The animator plays from its start,
		/// so startFrame is not used.
		/// </summary>
		public void Play(string animationName, bool loop = true, int startFrame = 0)
		{
			if (SetAnimator == null)
			{
				return;
			}
			SetAnimator.ForceAnimation = animationName;
			SetAnimator.LoopAnimation = loop;
		}

		public Vector3 Direction { get; set; }

		#endregion
	}
}
