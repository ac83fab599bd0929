/*
 * Holds the saved state of one placed debris in a park, and maps it to its template through
 * debris_id.
 */
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Assets.Park.Debris
{
	public class VODebris : VOParkObject
	{
		public int park_id;

		public int debris_id;

		public DeltaTime completion_delta_time { get; set; }

		public DeltaTime next_acc_delta_time { get; set; }

		public override int TemplateId
		{
			get
			{
				return this.debris_id;
			}
		}

		public VODebris()
		{
		}
	}
}
