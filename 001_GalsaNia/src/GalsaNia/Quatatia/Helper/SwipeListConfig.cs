using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Scene settings of one swipe list: the paged view, the item prefab and how many items a page
    /// holds. UpdateDataProvider shows a provider's data in the view and its pager.
    /// </summary>
    public class SwipeListConfig : MonoBehaviour
    {
        public UpdatableWrapContent ContentWrapper;

        public SwipeListPager Pager;

        /// <summary>
        /// Instantiated once per item slot; it carries the item's view model.
        /// </summary>
        public GameObject ItemPrefab;

        public int ItemsPerPage = 1;

        public void UpdateDataProvider(ISwipeListContentProvider provider)
        {
            ContentWrapper.DataProvider = provider;
            if (Pager != null)
            {
                Pager.DataProvider = provider;
            }
        }

        public GameObject GetCurrentVisiblePage()
        {
            return ContentWrapper.GetCurrentVisiblePage();
        }
    }
}
