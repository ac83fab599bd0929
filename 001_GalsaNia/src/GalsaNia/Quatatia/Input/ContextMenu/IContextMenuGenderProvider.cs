namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// Tells a context menu whether its entity is a baby.
    /// </summary>
    public interface IContextMenuGenderProvider
    {
        bool IsBaby();
    }
}
