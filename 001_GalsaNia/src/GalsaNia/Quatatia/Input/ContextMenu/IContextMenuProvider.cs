using System;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// Names the menu type to open for an entity; the manager picks the prefab whose name is the
    /// type's name.
    /// </summary>
    public interface IContextMenuProvider
    {
        Type GetContextMenu();

        /// <summary>
        /// True while the entity is busy (e.g. being removed): selecting it then opens no menu.
        /// </summary>
        bool AvoidContextMenuWhenHandled { get; }
    }
}
