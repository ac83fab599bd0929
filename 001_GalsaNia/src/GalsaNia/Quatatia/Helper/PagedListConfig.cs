namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A <see cref="ListConfig"/> that shows ItemsPerPage items at a time, with a pager.
    /// </summary>
    public class PagedListConfig : ListConfig
    {
        public int ItemsPerPage;
        public PagerViewModel Pager;
    }
}
