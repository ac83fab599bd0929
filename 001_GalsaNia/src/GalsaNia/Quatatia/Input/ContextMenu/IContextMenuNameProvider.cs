namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// Gives the title shown in an entity's context menu.
    /// </summary>
    public interface IContextMenuNameProvider
    {
        string GetName();
    }
}
