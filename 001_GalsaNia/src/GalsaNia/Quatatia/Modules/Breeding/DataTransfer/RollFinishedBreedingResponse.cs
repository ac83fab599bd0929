/*
 * Plain data holder for a rolled breeding result: its id, a success flag, the resulting level and
 * a completion delta time.
 */
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Breeding.DataTransfer
{
	public class RollFinishedBreedingResponse
	{
		public int breeding_id{ get; set; }
		public bool Success { get; set; }
		public int breeded_level { get; set; }
		public DeltaTime completion_delta_time {get; set;}
	}
}
