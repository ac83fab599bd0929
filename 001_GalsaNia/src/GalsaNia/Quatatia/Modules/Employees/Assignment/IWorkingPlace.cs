/*
 * Declares a place where employees work. It has a kind, a job type, path groups, a worker limit
 * and an id, a check on whether an employee may be assigned, and a way to show a refusal cause
 * over the message bus.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Employees.Assignment
{
	public interface IWorkingPlace
	{
		WorkingPlaceType WorkingPlaceType { get; }

		JobType JobType { get; }

		int UsablePathGroups { get; }

		Cell GetPreviewCell ();

		int WorkingPlaceId { get; }

		HasJobResultType MayAssign (EmployeeDataProvider employee);

		bool VisualizeCause (HasJobResultType cause, GameEntity employee, IMessageBus bus);

		int MaxWorkers { get; }
	}
}
