namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A <see cref="ListConfig"/> that shows ItemsPerPage items at a time, with a pager.
    /// </summary>
    public class PagedListConfig : ListConfig
    {
        public int ItemsPerPage;
        public PagerViewModel Pager;

        /// <summary>
        /// Shows pages that the server counts (one-based): the label reads "current/last", and
        /// each page button is enabled only where a page lies in its direction.
        /// </summary>
        public void UpdatePager(int currentPage, int lastPage)
        {
            Pager.PageLabel = currentPage + "/" + lastPage;
            if (Pager.Label != null)
            {
                Pager.Label.text = Pager.PageLabel;
            }
            Pager.PreviousPageEnabled = currentPage > 1;
            Pager.NextPageEnabled = currentPage < lastPage;
            Pager.PrevPage.interactable = Pager.PreviousPageEnabled;
            Pager.NextPage.interactable = Pager.NextPageEnabled;
        }
    }
}
