using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Splits a data list into pages of the config's ItemsPerPage items; page n shows items
    /// n*ItemsPerPage up to (n+1)*ItemsPerPage-1. A page's item slots are created from the config's
    /// ItemPrefab the first time the page is filled; a slot with data gets UpdateDelegate, a slot
    /// past the end of the data gets ResetDelegate.
    /// </summary>
    public class SwipeListContentProvider<TViewModel, TData> : ISwipeListContentProvider
        where TViewModel : Component
    {
        public delegate void UpdateViewModel(TViewModel viewModel, TData data, int index);

        public delegate void ResetViewModel(TViewModel viewModel, int index);

        public delegate void AddViewModel(TViewModel viewModel, int index);

        private readonly SwipeListConfig _config;
        private readonly List<TViewModel> _components = new List<TViewModel>();
        private List<TData> _data = new List<TData>();
        private GameObject _root;

        public SwipeListContentProvider(SwipeListConfig config)
        {
            _config = config;
        }

        public event EventHandler OnSubsetChanged;

        public event EventHandler OnJumpedToPage;

        public event EventHandler OnPageSelected;

        /// <summary>
        /// Raised after a page's slots were filled.
        /// </summary>
        public event EventHandler OnUpdatePageContentFinished;

        public UpdateViewModel UpdateDelegate { get; set; }

        public ResetViewModel ResetDelegate { get; set; }

        /// <summary>
        /// Called once for each newly created item slot.
        /// </summary>
        public AddViewModel AddDelegate { get; set; }

        public GridLayoutGroup LayoutGroup { get; set; }

        public int CurrentPageIndex { get; private set; }

        public int PreviousPageIndex { get; private set; }

        private int ItemsPerPage
        {
            get { return Math.Max(1, _config.ItemsPerPage); }
        }

        /// <summary>
        /// For example 7 items at 3 per page make 3 pages; no items make none.
        /// </summary>
        public int PageCount
        {
            get { return (_data.Count + ItemsPerPage - 1) / ItemsPerPage; }
        }

        public bool HasNextPage
        {
            get { return CurrentPageIndex < PageCount - 1; }
        }

        public bool HasPrevPage
        {
            get { return CurrentPageIndex > 0; }
        }

        /// <summary>
        /// Replaces the data. The current page is kept, but moved back to the last page when the
        /// new data has fewer pages.
        /// </summary>
        public void UpdateData(IEnumerable<TData> data)
        {
            _data = data == null ? new List<TData>() : data.ToList();
            if (CurrentPageIndex >= PageCount)
            {
                CurrentPageIndex = Math.Max(0, PageCount - 1);
            }
        }

        public IEnumerable<TData> GetSubset(int pageIndex)
        {
            return _data.Skip(pageIndex * ItemsPerPage).Take(ItemsPerPage).ToList();
        }

        /// <summary>
        /// Goes to the page holding the first item that matches and returns that item; with no
        /// match the page stays and the default value is returned.
        /// </summary>
        public TData JumpToItem(Func<TData, bool> predicate)
        {
            int index = _data.FindIndex(each => predicate(each));
            if (index < 0)
            {
                return default(TData);
            }
            JumpToPage(index / ItemsPerPage);
            return _data[index];
        }

        /// <summary>
        /// An index outside 0..PageCount-1 is ignored.
        /// </summary>
        public void JumpToPage(int index)
        {
            if (index < 0 || index >= PageCount)
            {
                return;
            }
            PreviousPageIndex = CurrentPageIndex;
            CurrentPageIndex = index;
            Raise(OnJumpedToPage);
            Raise(OnSubsetChanged);
        }

        public void JumpToNextPage()
        {
            JumpToPage(CurrentPageIndex + 1);
        }

        public void JumpToPrevPage()
        {
            JumpToPage(CurrentPageIndex - 1);
        }

        /// <summary>
        /// Called by the view when a swipe has brought the page into view.
        /// </summary>
        public void SelectPage(int index)
        {
            if (index < 0 || index >= PageCount)
            {
                return;
            }
            PreviousPageIndex = CurrentPageIndex;
            CurrentPageIndex = index;
            Raise(OnPageSelected);
            Raise(OnSubsetChanged);
        }

        public void BuildPages(GameObject parent, Vector2 pageSize, bool horizontal)
        {
            _root = parent;
            Transform firstPage = null;
            for (int i = 0; i < PageCount; i++)
            {
                BuildPage(parent, i, pageSize, horizontal, firstPage);
                if (firstPage == null)
                {
                    firstPage = parent.transform.GetChild(0);
                }
            }
        }

        /// <summary>
        /// Adds an empty page as the parent's last child, one page size after firstPage per index:
        /// to the right for a horizontal list, downward for a vertical one.
        /// </summary>
        public void BuildPage(GameObject parent, int index, Vector2 pageSize, bool horizontal, Transform firstPage)
        {
            _root = parent;
            var page = new GameObject("Page" + index, typeof(RectTransform));
            page.transform.SetParent(parent.transform, false);
            page.GetComponent<RectTransform>().sizeDelta = pageSize;
            Vector3 origin = firstPage != null ? firstPage.localPosition : Vector3.zero;
            page.transform.localPosition = origin + (horizontal ? new Vector3(pageSize.x * index, 0, 0) : new Vector3(0, -pageSize.y * index, 0));
        }

        public void UpdatePageContent(GameObject page, int index)
        {
            Transform grid = GetGrid(page);
            if (grid == null)
            {
                var gridObject = new GameObject("Grid", typeof(RectTransform));
                gridObject.transform.SetParent(page.transform, false);
                gridObject.AddComponent<GridLayoutGroup>();
                grid = gridObject.transform;
            }

            List<TViewModel> slots = GetSlots(grid);
            while (slots.Count < ItemsPerPage)
            {
                var item = Object.Instantiate(_config.ItemPrefab);
                item.transform.SetParent(grid, false);
                var viewModel = item.GetComponent<TViewModel>();
                slots.Add(viewModel);
                _components.Add(viewModel);
                if (AddDelegate != null)
                {
                    AddDelegate(viewModel, index);
                }
            }

            List<TData> subset = GetSubset(index).ToList();
            for (int i = 0; i < slots.Count; i++)
            {
                if (i < subset.Count)
                {
                    if (UpdateDelegate != null)
                    {
                        UpdateDelegate(slots[i], subset[i], index);
                    }
                }
                else if (ResetDelegate != null)
                {
                    ResetDelegate(slots[i], index);
                }
            }
            Raise(OnUpdatePageContentFinished);
        }

        /// <summary>
        /// Hands the item slots of a page out of view to another page that has none yet.
        /// </summary>
        public void MovePageContent(GameObject from, GameObject to)
        {
            Transform grid = GetGrid(from);
            if (grid != null && GetGrid(to) == null)
            {
                grid.SetParent(to.transform, false);
            }
        }

        /// <summary>
        /// All item slots created so far, on any page.
        /// </summary>
        public List<TViewModel> GetComponents()
        {
            return _components.Where(each => each != null).ToList();
        }

        public List<TViewModel> GetComponentsForCurrentPage()
        {
            if (_root == null || CurrentPageIndex >= _root.transform.childCount)
            {
                return new List<TViewModel>();
            }
            Transform grid = GetGrid(_root.transform.GetChild(CurrentPageIndex).gameObject);
            return grid == null ? new List<TViewModel>() : GetSlots(grid);
        }

        private static Transform GetGrid(GameObject page)
        {
            var layout = page.GetComponentInChildren<GridLayoutGroup>(true);
            return layout == null ? null : layout.transform;
        }

        private static List<TViewModel> GetSlots(Transform grid)
        {
            return grid.Cast<Transform>().Select(each => each.GetComponent<TViewModel>()).Where(each => each != null).ToList();
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
