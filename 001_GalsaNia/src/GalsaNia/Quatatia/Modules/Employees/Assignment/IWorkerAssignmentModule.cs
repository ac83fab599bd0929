/*
 * Declares an entity module that takes workers. It offers a preview cell, assigns and unassigns
 * employees (optionally moving them to a cell), checks whether an employee could be accepted, and
 * shows the cause.
 */
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Assignment
{
	public interface IWorkerAssignmentModule : IGameEntityModule
	{
		Cell GetPreviewCell ();

		void Assign (IEmployee employee);

		void Unassign (IEmployee employee, Cell moveTo = null);

		HasJobResultType CouldAccept (EmployeeDataProvider employee);

		void VisualiseCause (HasJobResultType cause, EmployeeDataProvider employee);

		void DeregisterEmployee (IEmployee employee);
	}
}
