/*
 * Visitor summary for a park: its id, total, maximum and current visitors, and counts per mood
 * from very happy to angry.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.WebServices
{
	public class GetForeignParkStateResponse
	{
		public int park_id;
		public int visitors_total;
		public int visitors_max;
		public int visitors_current;
		public int visitors_very_happy;
		public int visitors_happy;
		public int visitors_neutral;
		public int visitors_sad;
		public int visitors_angry;
	}
}
