namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// A module that tells whether its entity shows a named visual state, e.g. "constructing".
    /// </summary>
    public interface IVisualStateProvider
    {
        bool HasVisualState(string state);
    }
}
