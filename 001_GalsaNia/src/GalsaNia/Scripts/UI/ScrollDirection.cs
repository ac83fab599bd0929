namespace GalsaNia.Scripts.UI
{
    /// <summary>
    /// Direction of a page swipe: NEXT shows the following page, PREV the one before.
    /// </summary>
    public enum ScrollDirection
    {
        NEXT,
        PREV
    }
}
