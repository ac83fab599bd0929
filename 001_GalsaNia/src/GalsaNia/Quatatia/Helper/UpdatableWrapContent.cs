/*
 * Runs a paged scroll view whose page contents come from an ISwipeListContentProvider, keeping
 * only the current page and its direct neighbours filled. Assigning DataProvider builds the page
 * objects once and subscribes to the provider's events; after Start it also refreshes every page.
 * Swipes reach UpdatePageSelection, which selects the page under the content, refreshes it and
 * moves the content of the page two steps behind into the slot ahead. Provider jumps reach
 * OnJumpedToPage, which does the same recycling for one-step moves and then sets a destination
 * page for the base view.
 */
using System;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class UpdatableWrapContent : WrappedScrollView
    {
        [HideInInspector] public float FastSwiperMovementDirection;

        /// <summary>
        /// Set only in Start. Before that, the setter builds pages but skips UpdateAllPages and
        /// scrollbar setup.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Guards BuildPages, so assigning another provider reuses the existing page objects
        /// instead of building a second set.
        /// </summary>
        private bool _pagesBuilt;
        private RectTransform _currentContent;
        /// <summary>
        /// Page size is taken from this view's RectTransform when pages are first built, and
        /// BuildPage reuses it for pages added later.
        /// </summary>
        private Vector2 _pageVec;
        private ISwipeListContentProvider _dataProvider;

        public ISwipeListContentProvider DataProvider
        {
            get { return _dataProvider; }
            // OnJumpedToPage is removed from the old provider, then OnJumpedToPage and
            // OnPageSelected are added to the new one. The new value is used straight away, so it
            // cannot be null.
            set
            {
                if (_dataProvider != null)
                {
                    _dataProvider.OnJumpedToPage -= OnJumpedToPage;
                }
                _dataProvider = value;

                _dataProvider.OnJumpedToPage += OnJumpedToPage;
                _dataProvider.OnPageSelected += OnPageSelected;

                if (!_pagesBuilt)
                {
                    //Build Pages initially on first DataProvider assignment.
                    //This is necessary to have all children known to ScrollView

                    RectTransform rect = this.transform as RectTransform;
                    // Each page gets this view's full width and height.
                    _pageVec = new Vector2(rect.rect.width, rect.rect.height);
                    _dataProvider.BuildPages(gameObject, _pageVec, m_Horizontal);
                    UpdateChildrenLists();
                    // If no children were built, the current page stays null.
                    if (ActiveChildrenList != null && ActiveChildrenList.Count > 0)
                    {
                        m_CurrentPage = ActiveChildrenList[0];
                    }
                    else
                    {
                        m_CurrentPage = null;
                    }
                    _pagesBuilt = true;
                }

                // Handed over on every assignment, even when the pages already exist.
                _dataProvider.LayoutGroup = GetComponent<GridLayoutGroup>();

                if (_initialized)
                {
                    UpdateAllPages();
                    InitializeScrollbars();
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            _initialized = true;
        }

        /// <summary>
        /// Example with 4 pages: NEXT at index 3 or PREV at index 0 returns before anything
        /// changes.
        /// </summary>
        protected override void UpdatePageSelection(ScrollDirection dir)
        {
            Debug.Log("UpdatePageSelection");
            if (_dataProvider == null)
            {
                return;
            }


            //limit the scrolling to min/max pages
            if (dir == ScrollDirection.NEXT && _dataProvider.CurrentPageIndex + 1 == _dataProvider.PageCount)
            {
                return;
            }
            if (dir == ScrollDirection.PREV && _dataProvider.CurrentPageIndex == 0)
            {
                return;
            }

            //We cannot update the page content if the ScrollView is not initialized yet or the children are not updated yet

            if (!_initialized)
            {
                return;
            }
            // The page is found by the content transform's position in AllChildrenList; IndexOf
            // gives -1 when it is not one of them.
            _dataProvider.SelectPage(GetIdOfPage(Content.transform));

            // After selection, CurrentPageIndex is the new page, which is refreshed and made fully
            // opaque when it has a CanvasGroup.
            _dataProvider.UpdatePageContent(ActiveChildrenList[_dataProvider.CurrentPageIndex].gameObject,
                                            _dataProvider.CurrentPageIndex);
            SetCanvasGroupAlphaValue(ActiveChildrenList[_dataProvider.CurrentPageIndex].gameObject, 1);

            int nextPageIndex = _dataProvider.CurrentPageIndex + 1;

            // make sure to update and move next page when swiping is fast BEFORE scrolling, but AFTER selection of new item page

            if (dir == ScrollDirection.NEXT)
            {
                if (nextPageIndex < ActiveChildrenList.Count)
                {
                    // Example moving forward to page 5: page 3, now two behind, has its content
                    // moved into page 6, the slot ahead.
                    int pageToMoveIndex = _dataProvider.CurrentPageIndex - 2;
                    if (pageToMoveIndex >= 0)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[pageToMoveIndex].gameObject,
                                                      ActiveChildrenList[nextPageIndex].gameObject);
                    }
                }
            }

            // Runs for both directions: the page after the current one is refreshed whenever it
            // exists.
            if (nextPageIndex < ActiveChildrenList.Count)
            {
                _dataProvider.UpdatePageContent(ActiveChildrenList[nextPageIndex].gameObject, nextPageIndex);
            }

            if (dir == ScrollDirection.PREV)
            {
                int prevPageIndex = _dataProvider.CurrentPageIndex - 1;
                if (prevPageIndex >= 0)
                {
                    // Example moving back to page 5: page 7 hands its content to page 4. Page 4 is
                    // refreshed even when there is no page 7 to move.
                    int pageToMoveIndex = _dataProvider.CurrentPageIndex + 2;
                    if (pageToMoveIndex < ActiveChildrenList.Count)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[pageToMoveIndex].gameObject,
                                                      ActiveChildrenList[prevPageIndex].gameObject);
                    }
                    _dataProvider.UpdatePageContent(ActiveChildrenList[prevPageIndex].gameObject, prevPageIndex);
                }
            }
        }

        private void SetCanvasGroupAlphaValue(GameObject page, float value)
        {
            CanvasGroup sliderPageGroup = page.GetComponent<CanvasGroup>();
            if (sliderPageGroup != null)
            {
                sliderPageGroup.alpha = value;
            }
        }

        /// <summary>
        /// Makes the number of active children match PageCount and fills the pages around the
        /// current one. It then updates the first and last page and the scrollbars, and finally
        /// asks the view to jump to the current page.
        /// </summary>
        private void UpdateAllPages()
        {
            if (_dataProvider == null)
            {
                return;
            }
            Debug.Log("UpdateAllPages");
            UpdateChildrenLists();

            // Example: PageCount 5 with 3 active children and 4 in total: index 3 is reactivated
            // and index 4 is built new.
            if (_dataProvider.PageCount > ActiveChildrenList.Count)
            {
                for (int i = ActiveChildrenList.Count; i < _dataProvider.PageCount; i++)
                {
                    if (i < AllChildrenList.Count)
                    {
                        AllChildrenList[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _dataProvider.BuildPage(gameObject, i, _pageVec, m_Horizontal, m_FirstPage);
                    }
                }
            }
            // Example: PageCount 2 with 3 active children: child 2 is deactivated, not destroyed.
            if (_dataProvider.PageCount < ActiveChildrenList.Count)
            {
                for (int i = _dataProvider.PageCount; i < ActiveChildrenList.Count; i++)
                {
                    ActiveChildrenList[i].gameObject.SetActive(false);
                }
            }

            // With no pages, the first and last page, the scrollbars and the jump target are not
            // updated.
            if (_dataProvider.PageCount == 0)
            {
                return;
            }

            // Read again because the activation and building above changed the children.
            UpdateChildrenLists();

            for (int i = 0; i < ActiveChildrenList.Count; i++)
            {
                // Only pages within one index of the current page are filled; for current page 3
                // that is pages 2, 3 and 4.
                if (Math.Abs(i - _dataProvider.CurrentPageIndex) < 2)
                {
                    _dataProvider.UpdatePageContent(ActiveChildrenList[i].gameObject, i);
                }
            }

            Debug.Log(_dataProvider.CurrentPageIndex);
            m_FirstPage = ActiveChildrenList[0];
            m_LastPage = ActiveChildrenList[ActiveChildrenList.Count - 1];

            if (horizontalScrollbar != null)
            {
                // Scrollbars are shown only when there are at least two pages.
                horizontalScrollbar.gameObject.SetActive(_dataProvider.PageCount >= 2);
                UpdateScrollbars();
            }

            if (verticalScrollbar != null)
            {
                verticalScrollbar.gameObject.SetActive(_dataProvider.PageCount >= 2);
                UpdateScrollbars();
            }

            MoveChildren(new Vector2(0.01f, 0));
            JumpToPage();
        }

        /// <summary>
        /// PreviousPageIndex and CurrentPageIndex give the direction of the jump. A one-step move
        /// recycles the page two steps behind into the new neighbour slot, as UpdatePageSelection
        /// does. Longer jumps skip both branches and only refresh the window and jump.
        /// </summary>
        private void OnJumpedToPage(object sender, EventArgs e)
        {
            int pageIndex;
            if (_dataProvider.PreviousPageIndex + 1 == _dataProvider.CurrentPageIndex)
            {
                // scrolled to next page, move currently hidden previous page to the next possible position
                pageIndex = _dataProvider.CurrentPageIndex + 1;
                if (pageIndex < ActiveChildrenList.Count)
                {
                    int pageToMoveIndex = _dataProvider.CurrentPageIndex - 2;
                    if (pageToMoveIndex >= 0)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[pageToMoveIndex].gameObject,
                                                      ActiveChildrenList[pageIndex].gameObject);
                    }
                }
            }
            if (_dataProvider.PreviousPageIndex - 1 == _dataProvider.CurrentPageIndex)
            {
                // scrolled to prev page, move currently hidden next page to the previous possible position
                pageIndex = _dataProvider.CurrentPageIndex - 1;
                if (pageIndex >= 0)
                {
                    int pageToMoveIndex = _dataProvider.CurrentPageIndex + 2;
                    if (pageToMoveIndex < ActiveChildrenList.Count)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[pageToMoveIndex].gameObject,
                                                      ActiveChildrenList[pageIndex].gameObject);
                    }
                    _dataProvider.UpdatePageContent(ActiveChildrenList[pageIndex].gameObject, pageIndex);
                }
            }

            // Refreshes the current page and its neighbours, which also fills the next page whose
            // content was moved in the forward branch.
            for (int i = 0; i < ActiveChildrenList.Count; i++)
            {
                if (Math.Abs(i - _dataProvider.CurrentPageIndex) < 2)
                {
                    _dataProvider.UpdatePageContent(ActiveChildrenList[i].gameObject, i);
                }
            }
            JumpToPage();
        }

        /// <summary>
        /// Sets the destination page for the base scroll view by indexing AllChildrenList with
        /// CurrentPageIndex, so that index must be inside the list.
        /// </summary>
        private void JumpToPage()
        {
            m_DestPage = AllChildrenList[_dataProvider.CurrentPageIndex];
            UpdateScrollbars();
            m_JumpToPage = true;
        }

        private void OnPageSelected(object sender, EventArgs e)
        {
            ISwipeListContentProvider cp = (ISwipeListContentProvider)sender;

        }

        private void OnPagedListChanged(object sender, EventArgs e)
        {
            Debug.Log("OnPageListChanged");
            UpdateAllPages();
        }

        /// <summary>
        /// Returns the page's index in AllChildrenList, or -1 when the transform is not among them.
        /// </summary>
        public int GetIdOfPage(Transform page)
        {
            return Array.IndexOf(AllChildrenList.ToArray(), page);
        }

        /// <summary>
        /// Returns the first GridLayoutGroup object under Content, Content itself included, or null
        /// when there is none or Content is unset.
        /// </summary>
        public GameObject GetCurrentVisiblePage()
        {
            if (Content != null && Content.GetComponentInChildren<GridLayoutGroup>() != null)
            {
                return Content.GetComponentInChildren<GridLayoutGroup>().gameObject;
            }

            return null;
        }

        public Transform GetCurrentVerticalPage()
        {
            return Content;
        }

    }
}
