using System;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// A list shown one page at a time; OnSubsetChanged fires whenever the shown page changes.
    /// </summary>
    public interface IPagedList
    {
        event EventHandler OnSubsetChanged;

        int SelectedPageIndex { get; set; }

        int PageCount { get; }

        int PageItemCount { get; }

        bool HasNextPage { get; }

        bool HasPreviousPage { get; }

        void NextPage();

        void PreviousPage();
    }
}
