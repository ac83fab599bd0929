using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    ///     Eine Scripting-Komponente zum Erstellen und verwalten der, die Text-Pagination des <see cref="SwipeListContent" />
    ///     anzeigen.
    /// </summary>
    public class SwipeListPager : MonoBehaviour
    {
        public Text PageLabel;

        public Button LeftButton;

        public Button RightButton;

        private ISwipeListContentProvider _dataProvider;

        public virtual ISwipeListContentProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                if (_dataProvider != null)
                {
                    // Detaches from the old provider so it no longer updates this pager.
                    _dataProvider.OnSubsetChanged -= OnCurrentPageChanged;
                }
                _dataProvider = value;
                // The pager is hidden when there are fewer than two pages.
                gameObject.SetActive(_dataProvider.PageCount >= 2);
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged += OnCurrentPageChanged;
                }

                if (PageLabel != null)
                {
                    PageLabel.text = createPageString();
                }
                Refresh();
            }
        }

        public void Refresh()
        {
            if (LeftButton != null)
            {
                // Each button can be used only when there is a page in that direction.
                LeftButton.interactable = DataProvider.HasPrevPage;
            }
            if (RightButton != null)
            {
                RightButton.interactable = DataProvider.HasNextPage;
            }
        }

        /// <summary>
        ///     Go to next page of the <see cref="DataProvider" />.
        /// </summary>
        public void NextPage()
        {
            // Checks that the next index lies inside 0..PageCount-1; on the last page nothing
            // happens.
            if (DataProvider.CurrentPageIndex + 1 >= 0 && DataProvider.CurrentPageIndex + 1 < DataProvider.PageCount)
            {
                DataProvider.JumpToNextPage();
            }
        }

        /// <summary>
        ///     Go to previous page of the <see cref="DataProvider" />.
        /// </summary>
        public void PrevPage()
        {
            // On the first page the previous index would be -1, so nothing happens.
            if (DataProvider.CurrentPageIndex - 1 >= 0 && DataProvider.CurrentPageIndex - 1 < DataProvider.PageCount)
            {
                DataProvider.JumpToPrevPage();
            }
        }

        /// <summary>
        ///     Update the information on the label regarding pagination. Triggered when the current page of
        ///     <see cref="SwipeListContent" /> changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnCurrentPageChanged(object sender, EventArgs e)
        {
            if (PageLabel != null)
            {
                PageLabel.text = createPageString();
            }
            Refresh();
        }

        private string createPageString()
        {
            if (DataProvider.PageCount > 0)
            {
                // Shows a 1-based page, for example index 2 of 5 pages gives "3/5".
                return DataProvider.CurrentPageIndex + 1 + "/" + DataProvider.PageCount;
            }
            // With no pages the label reads "0/0" instead of "1/0".
            return "0/0";
        }
    }
}
