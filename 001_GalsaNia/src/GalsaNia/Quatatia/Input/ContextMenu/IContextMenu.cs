using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// An open context menu for one entity.
    /// </summary>
    public interface IContextMenu
    {
        GameEntity Entity { get; set; }

        void Init(IEnumerable<ContextMenuButtonConfig> buttons);

        void Refresh();

        void HideAndDestroy();
    }
}
