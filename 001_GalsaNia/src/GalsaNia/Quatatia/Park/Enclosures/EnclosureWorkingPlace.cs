/*
 * Presents an enclosure as a working place for animal-keeping jobs, reading its id and path group
 * from the enclosure data provider. It sets no limits: every employee is accepted, the worker cap
 * is int.MaxValue, and no rejection cause is visualized. The preview cell is the owner entity's
 * cell, so Owner must be set before GetPreviewCell is called.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Core.Service;


namespace GalsaNia.Quatatia.Park.Enclosures
{
    public class EnclosureWorkingPlace : IGameEntityModule, IWorkingPlace
    {
        private EnclosureDataProvider _enclosureData;

        public EnclosureWorkingPlace(EnclosureDataProvider enclosureData)
        {
            _enclosureData = enclosureData;
        }

        public GameEntity Owner { get; set; }

        public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.ENCLOSURE; } }

        public JobType JobType { get { return JobType.AnimalKeeping; } }

        public int UsablePathGroups
        {
            // The path group is looked up by the provider's Id, while WorkingPlaceId below reads
            // Data.id instead.
            get { return PathNetwork.PathGroups.GetEnclosureGroup(_enclosureData.Id); }
        }

        public Cell GetPreviewCell()
        {
            return Owner.Spatial.Cell;
        }

        public int WorkingPlaceId { get { return _enclosureData.Data.id; } }

        public HasJobResultType MayAssign(EmployeeDataProvider employee)
        {
            return HasJobResultType.Accept;
        }

        /// <summary>
        /// Returning false reports that nothing was shown, which fits MayAssign never rejecting.
        /// </summary>
        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        public int MaxWorkers { get { return int.MaxValue; } }
    }
}
