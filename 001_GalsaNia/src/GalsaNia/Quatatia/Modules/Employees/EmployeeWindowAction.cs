/*
 * Holds the building and entity an employee window was opened for. EmployeeWindow assigns to that
 * entity's modules and reopens the building's production window.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeWindowAction : BaseWindowAction {
	    public EmployeeWindowAction(BuildingDataProvider buildingData, GameEntity entity) {
	        BuildingDataProvider = buildingData;
	        Entity = entity;
        }

        public BuildingDataProvider BuildingDataProvider { get; set; }
        public GameEntity Entity { get; set; }
    }
}
