using System.Collections.Generic;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// An entity module that adds its buttons to the entity's context menu.
    /// </summary>
    public interface IContextMenuButtonProvider
    {
        IEnumerable<ContextMenuButtonConfig> GetButtons();
    }
}
