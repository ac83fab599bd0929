/*
 * Builds one toggle dot per page of the data provider, keeps the current page's dot switched on,
 * and turns a dot the user selects into a page jump. Setting DataProvider subscribes to page
 * changes and rebuilds the dots. Each page change only queues one end-of-frame coroutine, which
 * switches on the matching toggle. While the coroutine does this, paging is disabled so the change
 * is not read back as a jump.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     Eine Scripting-Komponente zum Erstellen und verwalten der, die pagination des <see cref="SwipeListContent" />
///     anzeigen.
/// </summary>
public class SwipeListDotPager : SwipeListPager
{
    public GameObject DotPrefab;

    public ToggleGroupExpanded Group;

    /// <summary>
    /// Set at the end of Awake. Before that, CreateDots adds no listeners because Awake attaches
    /// one to every toggle already under Group.
    /// </summary>
    private bool _isAwake;

    /// <summary>
    /// A non-null value means a sync is already queued, so further requests in the same frame start
    /// no second coroutine.
    /// </summary>
    private Coroutine _lateToggleUpdateCoroutine;

    /// <summary>
    /// Cleared only while the coroutine switches a toggle on, so ToggleSelected ignores that
    /// change.
    /// </summary>
    private bool _pagingEnabled = true;

    private ISwipeListContentProvider _dataProvider;

    public override ISwipeListContentProvider DataProvider
    {
        get { return _dataProvider; }
        set
        {
            _dataProvider = value;
            if (_dataProvider != null)
            {
                _dataProvider.OnSubsetChanged -= OnCurrentPageChanged;
                // With fewer than two pages (for example PageCount 1) the pager hides itself. A
                // null provider hides it too.
                gameObject.SetActive(_dataProvider.PageCount >= 2);
                _dataProvider.OnSubsetChanged += OnCurrentPageChanged;
                CreateDots();
                OnCurrentPageChanged(null, null);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Awake()
    {
        var toogleList = Group.GetComponentsInChildren<Toggle>(true);
        foreach (var toggle in toogleList)
        {
            var newToggle = toggle;
            // Each listener captures its own toggle, so the callback knows which dot was chosen.
            newToggle.onValueChanged.AddListener(delegate { ToggleSelected(newToggle); });
        }
        OnCurrentPageChanged(null, null);
        _isAwake = true;
    }

    public void OnEnable()
    {
        StartLateToggleUpdateCoroutine();
    }

    public void OnDisable()
    {
        StopLateToggleUpdateCoroutine();
    }

    /// <summary>
    ///     Clears all created dots
    /// </summary>
    public void ClearDots()
    {
        var toggleList = Group.GetComponentsInChildren<Toggle>(true);

        foreach (var toggle in toggleList)
        {
            toggle.onValueChanged.RemoveAllListeners();
        }

        Group.UnbindChildren();
        Group.transform.DestroyChildren();
    }

    /// <summary>
    ///     Creates the dots accordingly to the pages of the assigned <see cref="DataProvider" />
    /// </summary>
    public void CreateDots()
    {
        ClearDots();

        // One dot per page. A PageCount of 0 leaves Group empty.
        for (var i = 0; i < _dataProvider.PageCount; i++)
        {
            var go = Instantiate(DotPrefab);

            go.transform.SetParent(Group.transform, false);

            if (_isAwake)
            {
                var t = go.GetComponent<Toggle>();

                t.onValueChanged.AddListener(delegate { ToggleSelected(t); });
                OnCurrentPageChanged(null, null);
            }
        }

        Group.BindChildren();
        StartLateToggleUpdateCoroutine();
    }

    private void ToggleSelected(Toggle t)
    {
        if (t.isOn && _pagingEnabled)
        {
            var tList = Group.GetComponentsInChildren<Toggle>(true);

            // A dot's position among Group's toggles, in hierarchy order, is its page index.
            // Selecting the third dot calls JumpToPage(2).
            var index = Array.IndexOf(tList, t);

            if (index < _dataProvider.PageCount)
            {
                _dataProvider.JumpToPage(index);
            }
        }
    }

    protected override void OnCurrentPageChanged(object sender, EventArgs e)
    {
        // Replaces the base label and button update with the deferred toggle sync.
        StartLateToggleUpdateCoroutine();
    }

    private void StartLateToggleUpdateCoroutine()
    {
        // Coroutines can only start on an active, enabled behaviour. While the pager is inactive
        // nothing is queued, and OnEnable starts the sync again.
        if (_lateToggleUpdateCoroutine == null && isActiveAndEnabled)
        {
            _lateToggleUpdateCoroutine = StartCoroutine(LateToggleUpdateCoroutine());
        }
    }

    private void StopLateToggleUpdateCoroutine()
    {
        if (_lateToggleUpdateCoroutine != null)
        {
            StopCoroutine(_lateToggleUpdateCoroutine);
            // Clearing the handle lets the next page change or OnEnable start a fresh sync.
            _lateToggleUpdateCoroutine = null;
        }
    }

    private IEnumerator LateToggleUpdateCoroutine()
    {
        // Waiting for the end of the frame turns several page changes in one frame into one update
        // that uses the page index current at that moment.
        yield return new WaitForEndOfFrame();
        if (_dataProvider != null)
        {
            var index = _dataProvider.CurrentPageIndex;
            var toggles = Group.GetComponentsInChildren<Toggle>(true);
            // An index past the last dot, for example 5 with three dots, leaves the toggles
            // unchanged.
            if (toggles.Length > index)
            {
                var t = toggles[index];
                if (t != null)
                {
                    _pagingEnabled = false;
                    t.isOn = true;
                    _pagingEnabled = true;
                }
            }
        }
        // Clearing the handle here allows the next page change to queue a new sync.
        _lateToggleUpdateCoroutine = null;
    }
}
