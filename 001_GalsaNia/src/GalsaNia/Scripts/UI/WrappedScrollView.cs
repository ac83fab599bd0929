using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
    /// <summary>
    /// Paged scroll view whose pages are its own children, laid out one page apart. A drag moves
    /// the pages; on release a drag longer than SwipeThreshold selects the neighbouring page in
    /// that direction, a shorter one snaps back. Content is the page in view.
    /// </summary>
    public class WrappedScrollView : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public bool m_Horizontal = true;

        /// <summary>
        /// Drag distance in pixels along the paging axis that turns a drag into a swipe.
        /// </summary>
        public float SwipeThreshold = 50f;

        public Scrollbar horizontalScrollbar;

        public Scrollbar verticalScrollbar;

        protected List<Transform> AllChildrenList = new List<Transform>();

        protected List<Transform> ActiveChildrenList = new List<Transform>();

        protected Transform m_CurrentPage;

        protected Transform m_FirstPage;

        protected Transform m_LastPage;

        protected Transform m_DestPage;

        protected bool m_JumpToPage;

        private bool _dragging;

        private Vector2 _dragStart;

        /// <summary>
        /// Seconds the current drag has lasted.
        /// </summary>
        protected float _dragDeltaTime;

        /// <summary>
        /// While locked, drags move nothing.
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// True once the current drag has gone past SwipeThreshold; cleared when the next drag
        /// begins.
        /// </summary>
        public bool SwipeTriggered { get; private set; }

        public Vector2 velocity { get; private set; }

        public Transform Content
        {
            get { return m_CurrentPage; }
        }

        protected virtual void Start()
        {
            UpdateChildrenLists();
            if (m_CurrentPage == null && ActiveChildrenList.Count > 0)
            {
                m_CurrentPage = ActiveChildrenList[0];
            }
            InitializeScrollbars();
        }

        protected virtual void Update()
        {
            if (m_JumpToPage && m_DestPage != null)
            {
                m_JumpToPage = false;
                ShowPage(m_DestPage);
            }
        }

        /// <summary>
        /// Called after a swipe has brought a new page into view.
        /// </summary>
        protected virtual void UpdatePageSelection(ScrollDirection dir)
        {
        }

        protected void UpdateChildrenLists()
        {
            AllChildrenList = transform.Cast<Transform>().ToList();
            ActiveChildrenList = AllChildrenList.Where(each => each.gameObject.activeSelf).ToList();
        }

        protected void InitializeScrollbars()
        {
            float size = ActiveChildrenList.Count > 0 ? 1f / ActiveChildrenList.Count : 1f;
            if (horizontalScrollbar != null)
            {
                horizontalScrollbar.size = size;
            }
            if (verticalScrollbar != null)
            {
                verticalScrollbar.size = size;
            }
            UpdateScrollbars();
        }

        /// <summary>
        /// The bars show the page in view (or the page being jumped to) among the active pages,
        /// from 0 for the first to 1 for the last.
        /// </summary>
        protected void UpdateScrollbars()
        {
            Transform page = m_DestPage != null ? m_DestPage : m_CurrentPage;
            int index = ActiveChildrenList.IndexOf(page);
            float value = (index > 0 && ActiveChildrenList.Count > 1) ? (float)index / (ActiveChildrenList.Count - 1) : 0f;
            if (horizontalScrollbar != null)
            {
                horizontalScrollbar.value = value;
            }
            if (verticalScrollbar != null)
            {
                verticalScrollbar.value = value;
            }
        }

        protected void MoveChildren(Vector2 delta)
        {
            foreach (Transform child in AllChildrenList)
            {
                child.localPosition += new Vector3(delta.x, delta.y, 0);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            SwipeTriggered = false;
            if (Locked)
            {
                return;
            }
            _dragging = true;
            _dragStart = eventData.position;
            _dragDeltaTime = 0;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || Locked)
            {
                return;
            }
            Vector2 delta = m_Horizontal ? new Vector2(eventData.delta.x, 0) : new Vector2(0, eventData.delta.y);
            MoveChildren(delta);
            _dragDeltaTime += Time.deltaTime;
            velocity = Time.deltaTime > 0 ? delta / Time.deltaTime : Vector2.zero;
            if (Mathf.Abs(DragDistance(eventData)) > SwipeThreshold)
            {
                SwipeTriggered = true;
            }
        }

        /// <summary>
        /// Dragging left (or up, for a vertical view) brings the next page, the other way the
        /// previous one; there is no page past the first or the last.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_dragging)
            {
                return;
            }
            _dragging = false;
            velocity = Vector2.zero;

            float distance = DragDistance(eventData);
            int index = ActiveChildrenList.IndexOf(m_CurrentPage);
            ScrollDirection dir = (m_Horizontal ? distance < 0 : distance > 0) ? ScrollDirection.NEXT : ScrollDirection.PREV;
            int target = dir == ScrollDirection.NEXT ? index + 1 : index - 1;

            if (Locked || Mathf.Abs(distance) <= SwipeThreshold || index < 0 || target < 0 || target >= ActiveChildrenList.Count)
            {
                ShowPage(m_CurrentPage);
                return;
            }

            m_DestPage = ActiveChildrenList[target];
            ShowPage(m_DestPage);
            UpdatePageSelection(dir);
            UpdateScrollbars();
        }

        private float DragDistance(PointerEventData eventData)
        {
            return m_Horizontal ? eventData.position.x - _dragStart.x : eventData.position.y - _dragStart.y;
        }

        /// <summary>
        /// Moves all pages so that the given one sits at the origin and makes it the page in view.
        /// </summary>
        private void ShowPage(Transform page)
        {
            if (page == null)
            {
                return;
            }
            MoveChildren(new Vector2(-page.localPosition.x, -page.localPosition.y));
            m_CurrentPage = page;
        }
    }
}
