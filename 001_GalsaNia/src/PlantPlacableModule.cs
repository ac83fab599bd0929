/*
 * Placement module for plants that adds nothing, passing the entity to its base.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;

internal class PlantPlacableModule : GenericEntityPlacableModule
{
    public PlantPlacableModule(GameEntity entity) : base(entity)
    {
    }
}
