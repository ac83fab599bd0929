using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    /// <summary>
    /// A module of a park entity that can take a dragged object; its owner is highlighted as a
    /// target while such an object is dragged.
    /// </summary>
    public interface IDragTargetEntityModule : IGameEntityModule
    {
        bool MayDrop(object draggedObject);
    }
}
