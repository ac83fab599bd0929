using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// A <see cref="ListProvider{TData,TComponent}"/> that shows one page of the data at a time;
    /// the config's pager moves between the pages.
    /// </summary>
    public class PagedListProvider<TData, TComponent> : ListProvider<TData, TComponent>, IPagedList where TComponent : Component
    {
        private List<TData> _data = new List<TData>();
        private int _selectedPageIndex;

        public event EventHandler OnSubsetChanged;

        public PagedListProvider(PagedListConfig config) : base(config)
        {
        }

        private int ItemsPerPage
        {
            get { return Math.Max(((PagedListConfig)Config).ItemsPerPage, 1); }
        }

        public int PageCount
        {
            get { return (_data.Count + ItemsPerPage - 1) / ItemsPerPage; }
        }

        /// <summary>
        /// Kept inside 0..PageCount-1 (0 when there is no page).
        /// </summary>
        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set
            {
                _selectedPageIndex = Math.Max(0, Math.Min(value, PageCount - 1));
                Show(_data.Skip(_selectedPageIndex * ItemsPerPage).Take(ItemsPerPage).ToList());
                if (OnSubsetChanged != null) OnSubsetChanged(this, EventArgs.Empty);
            }
        }

        public int PageItemCount
        {
            get { return DataProvider.Count(); }
        }

        public bool HasNextPage
        {
            get { return _selectedPageIndex + 1 < PageCount; }
        }

        public bool HasPreviousPage
        {
            get { return _selectedPageIndex > 0; }
        }

        public void NextPage()
        {
            SelectedPageIndex = _selectedPageIndex + 1;
        }

        public void PreviousPage()
        {
            SelectedPageIndex = _selectedPageIndex - 1;
        }

        public new void UpdateData(IEnumerable<TData> data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Shows the first page, or with keepPage the page shown before (the last one if the data
        /// has fewer pages now).
        /// </summary>
        public void UpdateData(IEnumerable<TData> data, bool keepPage)
        {
            _data = data == null ? new List<TData>() : data.ToList();
            var pager = ((PagedListConfig)Config).Pager;
            if (pager != null)
            {
                pager.UpdateData(this, keepPage);
            }
            else
            {
                SelectedPageIndex = keepPage ? _selectedPageIndex : 0;
            }
        }
    }
}
