namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// Gives the name a context menu shows for its entity.
    /// </summary>
    public interface IContextMenuNameProvider
    {
        string GetName();
    }
}
