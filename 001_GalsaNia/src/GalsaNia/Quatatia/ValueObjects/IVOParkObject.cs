/*
 * Read-only view of a park object: cell coordinates, flip flag, id and template id.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
	public interface IVOParkObject
	{
		int cell_x
		{
			get;
		}

		int cell_y
		{
			get;
		}

		bool flipped
		{
			get;
		}

		int id
		{
			get;
		}

		int TemplateId
		{
			get;
		}
	}
}
