using UnityEngine;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    /// <summary>
    /// What a UI object hands to the drag and drop manager when a drag starts: the dragged
    /// payload (null starts no drag), the cursor icon and the drag settings.
    /// </summary>
    public interface IDragObjectDataProvider
    {
        object DragSource { get; }

        Sprite Sprite { get; }

        DragDropControle DragControle { get; }
    }
}
