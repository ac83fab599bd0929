namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// How a window blocks the screen: fully modal, or leaving the resource bar usable.
    /// </summary>
    public enum WindowMode
    {
        FullyModal,
        RessourcesUsable
    }
}
