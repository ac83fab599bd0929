using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// A module whose entity can take other entities in, as an enclosure takes animals and
    /// enclosure objects.
    /// </summary>
    public interface IHostsEntities
    {
        GameEntity Owner { get; }

        /// <summary>
        /// Whether the entity may go in now: it is of a fitting kind and there is room for it.
        /// </summary>
        bool CanHost(GameEntity entity);

        /// <summary>
        /// Whether the entity is of a kind that may go in, room aside.
        /// </summary>
        bool CanHostType(GameEntity entity);

        bool HasActualSpaceFor(GameEntity entity);

        bool ShowRedArrowFor(GameEntity entity);
    }
}
