/*
 * Declares something that has a completion time and an owning game entity.
 */
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public interface ITimeProvider
    {
        DeltaTime CompletionTime { get; }
        Core.Game.Entities.GameEntity Owner { get; set; }
    }
}
