using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	/// <summary>
	/// A worker always does the one job type it is assigned to wherever it is offered, with the
	/// worker's power.
	/// </summary>
	public class ParkWorkerBehaviour : JobBehaviour
	{
		private readonly JobBehaviour.JobPossiblity[] _jobPossiblities;

		public ParkWorkerBehaviour(IJobProviderRegistry jobProviderRegistry, JobType jobType, string animationName, float power)
			: base(jobProviderRegistry, power)
		{
			_jobPossiblities = new[] {
				new JobBehaviour.JobPossiblity() {
					jobType = jobType,
					animationName = animationName,
					probability = 1f
				}
			};
		}

		protected override IEnumerable<JobBehaviour.JobPossiblity> GetPossibilities()
		{
			return _jobPossiblities;
		}
	}
}
