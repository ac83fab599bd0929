/*
 * Exposes the cells an entity occupies as a settable CellSet.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.ValueObjects;

using UnityEngine;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IStaticEntity
    {
        CellSet OccupiedCells { get; set; }
    }
}
