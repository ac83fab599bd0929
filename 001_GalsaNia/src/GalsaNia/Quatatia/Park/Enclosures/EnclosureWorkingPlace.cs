using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.EventSystem;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts.ContextMenuButton;
using GalsaNia.Quatatia.Modules.Animation;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.ErrorFeedback;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Tutorials;
using GalsaNia.Quatatia.UI;
using GalsaNia.Quatatia.UI.Hud.Notifications.Types;
using GalsaNia.Quatatia.UI.Modules.MoneyBar;
using GalsaNia.Quatatia.UI.Windows;
using UnityEngine;
using GalsaNia.Core.Service;

using GalsaNia.Quatatia.Ui.Modules;
using GalsaNia.Quatatia.Modules.Audio;
using GalsaNia.Quatatia.Cave;
using GalsaNia.Quatatia.Cave.Messages;
using GalsaNia.Quatatia.Buildings;
using GalsaNia.Core.Game.Motion;
using GalsaNia.Quatatia.DebugTools;

namespace GalsaNia.Quatatia.Park.Enclosures
{
    /// <summary>
    /// Enclosure as a job site for animal keepers; every employee is accepted and there is no
    /// worker cap.
    /// </summary>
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

        /// <summary>
        /// Keepers may only walk the path group tied to this enclosure's id.
        /// </summary>
        public int UsablePathGroups
        {
            get { return PathNetwork.PathGroups.GetEnclosureGroup(_enclosureData.Id); }
        }

        public Cell GetPreviewCell()
        {
            return Owner.Spatial.Cell;
        }

        public int WorkingPlaceId { get { return _enclosureData.Data.id; } }

        public HasJobResultType MayAssign(EmployeeDataProvider employee)
        {
            // No per-employee checks, so VisualizeCause never has a refusal cause to show and
            // returns false.
            return HasJobResultType.Accept;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        /// <summary>
        /// int.MaxValue stands for no limit, so any capacity arithmetic on this value must avoid
        /// adding to it.
        /// </summary>
        public int MaxWorkers { get { return int.MaxValue; } }
    }
}
