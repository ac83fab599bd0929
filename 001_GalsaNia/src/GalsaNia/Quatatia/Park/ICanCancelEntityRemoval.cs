using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// A module that can forbid the removal of its entity; the result tells whether it may go and
    /// why not.
    /// </summary>
    public interface ICanCancelEntityRemoval
    {
        EntityRemovalCancelResult GetCancelResult();
    }
}
