using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Pages a data list for a swipe list: builds the page objects, fills a page's items, and
    /// keeps the current page.
    /// </summary>
    public interface ISwipeListContentProvider
    {
        /// <summary>
        /// Raised whenever the current page changes, by a jump or by a swipe.
        /// </summary>
        event EventHandler OnSubsetChanged;

        /// <summary>
        /// Raised when the page was changed by a jump (not by a swipe).
        /// </summary>
        event EventHandler OnJumpedToPage;

        /// <summary>
        /// Raised when the page was changed by a swipe.
        /// </summary>
        event EventHandler OnPageSelected;

        int PageCount { get; }

        int CurrentPageIndex { get; }

        int PreviousPageIndex { get; }

        bool HasNextPage { get; }

        bool HasPrevPage { get; }

        GridLayoutGroup LayoutGroup { get; set; }

        void JumpToPage(int index);

        void JumpToNextPage();

        void JumpToPrevPage();

        void SelectPage(int index);

        void BuildPages(GameObject parent, Vector2 pageSize, bool horizontal);

        void BuildPage(GameObject parent, int index, Vector2 pageSize, bool horizontal, Transform firstPage);

        void UpdatePageContent(GameObject page, int index);

        void MovePageContent(GameObject from, GameObject to);
    }
}
