/*
 * Shows a "page/total" label and enables the previous and next buttons for an IPagedList.
 * UpdateData moves the OnSubsetChanged subscription from the old list to the new one, sets the
 * page and refreshes. The buttons only ask the list to change page, and the view refreshes when
 * the list raises OnSubsetChanged. UpdateData has to run before the other members, since they read
 * _data.
 */
using System;
using GalsaNia.Core.Helper;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Класс, отображающий текущую страницу и имеющий функции смены страниц
/// </summary>
public class PagerViewModel : MonoBehaviour
{
    private IPagedList _data;

    public Text Label;
    public Button PrevPage;
    public Button NextPage;
    public int SelectedIndex { get; set; }
    public string PageLabel { get; set; }
    public bool NextPageEnabled { get; set; }
    public bool PreviousPageEnabled { get; set; }
    public int CurrentIndex { get { return _data.SelectedPageIndex; } }
    public void UpdateData(IPagedList data)
    {
        UpdateData(data, false);
    }

    public void UpdateData(IPagedList data, bool keepPage)
    {
        int selectedIndexSave = SelectedIndex;
        // Stays -1 after the swap unless keepPage restores it below.
        SelectedIndex = -1;

        int page = 0;
        // The page is kept only when there was a previous list; otherwise the new list opens at
        // page 0.
        if(keepPage && _data != null)
        {
            page = _data.SelectedPageIndex;
        }

        // Unsubscribing first stops the replaced list from refreshing this view.
        if (_data != null) _data.OnSubsetChanged -= _data_OnSubsetChanged;
        _data = data;
        _data.OnSubsetChanged += _data_OnSubsetChanged;
        _data.SelectedPageIndex = page;
        refresh();

        if (keepPage)
        {
            // The saved item index is clamped to the last item on the page: saved 7 on a page of 5
            // items gives 4, and an empty page gives -1.
            SelectedIndex = (selectedIndexSave < _data.PageItemCount) ? selectedIndexSave : _data.PageItemCount - 1;
        }
    }

    public void OnNextPage()
    {
        if (_data.HasNextPage)
        {
            _data.NextPage();
        }
           
    }

    public void OnPreviousPage()
    {
        if (_data.HasPreviousPage)
        {
            _data.PreviousPage();
        }
    }

    private void _data_OnSubsetChanged(object sender, EventArgs e)
    {
        refresh();
    }

    void refresh()
    {
        // Label is optional here, but both buttons are used without a check.
        if (Label != null)
        {
            PageLabel = createPageString();
            Label.text = PageLabel;
        }
           
        NextPageEnabled = _data.HasNextPage;
        PreviousPageEnabled = _data.HasPreviousPage;
        PrevPage.interactable = PreviousPageEnabled;
        NextPage.interactable = NextPageEnabled;
    }

    private string createPageString()
    {
        if (_data.PageCount > 0)
        {
            // Shows the page one-based: index 2 of 5 pages gives "3/5".
            return (_data.SelectedPageIndex + 1) + "/" + _data.PageCount; ;
        }
        else
        {
            return "0/0";
        }
    }
}
