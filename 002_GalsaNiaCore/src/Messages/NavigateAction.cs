namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// What a Navigate message asks of its window.
    /// </summary>
    public enum NavigateAction
    {
        Show,
        Hide,
        Close,
        Back
    }
}
