/*
 * Declares employees, their templates and the employee manager. An employee has a template, an
 * expiration time, nullable building, enclosure and plant instance ids, a gender, a name and an
 * assignment. The manager lists employees and templates, reports the maximum space and the
 * employee building, and assigns or unassigns employees.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// Implicit values: Male is 0 and the default, Female is 1.
    /// </summary>
    public enum EmployeeGender
    {
        Male,
        Female
    }

    /// <summary>
    /// Starts at 1, so the default value 0 is not a named quality.
    /// </summary>
    public enum EmployeeQuality
    {
        QUALITY_NORMAL = 1,
        QUALITY_EXPERT = 2
    }

    public interface IEmployee
    {
        int Id { get; set; }
        IEmployeeTemplate Template { get; }
        DeltaTime ExpirationTime { get; }
        int? BuildingInstanceId { get; }
        int? EnclosureInstanceId { get; }
        int? PlantInstanceId { get; }
        EmployeeGender Gender { get; }
        string Name { get; }
        bool IsWorking { get; }
        Core.Game.Entities.GameEntityType WorkingEntityType { get; }

        Assignment.IWorkerAssignmentModule Assignment { get; set; }

        EmployeeDataProvider Entity { get; set; }

        Sprite GetSprite ();
    }

    public interface IEmployeeTemplate
    {
        /// <summary>
        /// A float count of seconds, while an employee's ExpirationTime is a DeltaTime.
        /// </summary>
        float DurationSeconds { get; }
        int Id { get; set; }
        string Name { get; set; }
        IPrice Price { get; }
        EmployeeQuality Quality { get; set; }
        float Power { get; }
    }

    public interface IEmployeeManager
    {
        int MaxSpace { get; }

        System.Collections.Generic.IEnumerable<IEmployee> GetEmployees();

        System.Collections.Generic.IEnumerable<IEmployeeTemplate> GetTemplates();

        BuildingDataProvider GetEmployeeBuilding ();

        /// <summary>
        /// Takes the concrete WorkingPlaceAssignmentModule, whereas IEmployee.Assignment is typed
        /// as the interface.
        /// </summary>
        void AssignEmployee (IEmployee employee, Assignment.WorkingPlaceAssignmentModule assignment);

        /// <summary>
        /// moveToCell defaults to null for callers that give no destination.
        /// </summary>
        void UnassignEmployee (IEmployee employee, Core.Game.Cell moveToCell = null);
    }
}
