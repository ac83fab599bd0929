/*
 * Visitor behaviour that chooses between food and enclosure jobs by how strong each need is. On
 * every new cell both needs rise by their step amount, each job's probability becomes its need
 * squared, and happiness becomes one minus the largest need. Finishing a job zeroes its
 * probability and need and clears BubbleNeed if it matched. A static counter goes up in the
 * constructor and down in the finalizer.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Needs;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class ParkVisitorBehaviour : JobBehaviour, IGameEntityModule, INeedProvider
    {
        public static int InstanceCount = 0;

        protected class Need
        {
            public Need(float changePerStep, float passByModifier, JobType jobType)
            {
                ChangePerStep = changePerStep;
                PassByModifier = passByModifier;
                JobType = jobType;
            }

            public float ChangePerStep { get; private set; }
            public float PassByModifier { get; private set; }

            private float _current;
            public float Current
            {
                get
                {
                    return _current;
                }
                set
                {
                    // Clamped to the range 0 to 1. For example, 0.98 + 0.03 is stored as 1.
                    _current = Math.Min(1f, Math.Max(0, value));
                }
            }

            public JobType JobType { get; private set; }
        }
        
        public ParkVisitorBehaviour(IJobProviderRegistry jobProviderRegistry)
            : base(jobProviderRegistry, 0)
        {
            // Both jobs start at probability 1 until the first OnNewCell recomputes them from the
            // needs.
            _jobPossiblities = new JobBehaviour.JobPossiblity[] {
                new JobBehaviour.JobPossiblity() {
                    jobType = JobType.Food,
                    animationName = "warten",
                    probability = 1f
                },
                new JobBehaviour.JobPossiblity() {
                    jobType = JobType.Enclosures,
                    animationName = "warten",
                    probability = 1f
                }
            };

            _needs = new System.Collections.Generic.Dictionary<JobType, Need>();
            // Food grows 0.03 per cell and reaches the cap after 34 cells. Enclosures grows 0.1
            // per cell and reaches it after about 10.
            _needs[JobType.Food] = new Need(0.03f, 0, JobType.Food);
            _needs[JobType.Enclosures] = new Need(0.1f, 0.05f, JobType.Enclosures);

            InstanceCount++;
        }

        #region INeedProvider

        public JobType BubbleNeed { get; set; }
        private System.Collections.Generic.Dictionary<JobType, Need> _needs =
            new System.Collections.Generic.Dictionary<JobType, Need>();

        private JobBehaviour.JobPossiblity[] _jobPossiblities;

        private float _happyness; //0 -> unhappy, 1 -> happy
        private Cell _currentCell;

        public float GetHappyness()
        {
            return _happyness;
        }

        #endregion

        public Cell CurrentCell { get { return _currentCell; } }

        ~ParkVisitorBehaviour()
        {
            InstanceCount--;
        }

        public bool HasTargetNeed()
        {
            return !(BubbleNeed == null);
        }

        protected override void OnNewCell(GameEntity owner, Cell currentCell)
        {
			_currentCell = currentCell;

			// Needs must rise first, so the probabilities and happiness computed next both use
			// this cell's values.
			RaiseNeeds();
			AdjustJobPossiblityProbabilities();
			UpdateHappyness();
        }

        private void AdjustJobPossiblityProbabilities()
        {
            foreach (var possiblity in _jobPossiblities)
            {
                // Squaring favours strong needs: need 0.5 gives 0.25, need 0.9 gives 0.81.
                possiblity.probability = (float) Math.Pow(_needs[possiblity.jobType].Current,2);
            }
        }

        private void RaiseNeeds()
        {
            foreach (var need in _needs.Values)
            {
                need.Current += need.ChangePerStep;
            }
        }

        private void UpdateHappyness()
        {
            _happyness = 1;
            foreach (var need in _needs.Values)
            {
                // The strongest need sets happiness. With food 0.3 and enclosures 0.6, the result
                // is min(0.7, 0.4) = 0.4.
                _happyness = Math.Min(_happyness, 1 - need.Current);
            }
        }

        protected override System.Collections.Generic.IEnumerable<JobBehaviour.JobPossiblity> GetPossibilities()
        {
            return _jobPossiblities;
        }

        protected override void OnJobDone(JobType jobType)
        {
            foreach (var possiblity in _jobPossiblities)
            {
                if (possiblity.jobType == jobType)
                {
                    // Stays 0 until the next OnNewCell recomputes it from the reset need.
                    possiblity.probability = 0;
                }
            }

            ResetNeed(jobType);
            if (jobType == BubbleNeed)
            {
                BubbleNeed = null;
            }
        }

        public void ResetNeed(JobType jobType)
        {
            // Only Food and Enclosures are keys; any other job type throws KeyNotFoundException.
            _needs[jobType].Current = 0;
        }

        public float GetNeedValue(JobType need)
        {
            return _needs[need].Current;
        }

        #region IGameEntityModule
        
        public int Age { get; set; }

        public float GetYLocation()
        {
            // Owner must be set before location is read.
            return Owner.Spatial.Y;
        }

        public float GetXLocation()
        {
            return Owner.Spatial.X;
        }

        public GameEntity Owner { get; set; }

        #endregion
    }
}
