/*
 * Checks that PagedListProvider shows one page of items at a time and keeps the pager's label and
 * buttons in step, also after the data shrinks.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class PagedListTests {
    [Fact]
    public void ThePagerShowsOnePageOfTheListAtATime() {
      var config = new GameObject("list").AddComponent<PagedListConfig>();
      config.ItemsPerPage = 3;
      config.ItemPrefab = new GameObject("item", typeof(Text));
      config.Pager = new GameObject("pager").AddComponent<PagerViewModel>();
      config.Pager.Label = config.Pager.gameObject.AddComponent<Text>();
      config.Pager.PrevPage = new GameObject("prev").AddComponent<Button>();
      config.Pager.NextPage = new GameObject("next").AddComponent<Button>();
      var list = new PagedListProvider<int, Text>(config) { UpdateDelegate = (text, value) => text.text = value.ToString() };

      // Seven values at three per page give three pages, the last holding only 7.
      list.UpdateData(Enumerable.Range(1, 7));
      Assert.Equal(new[] { "1", "2", "3" }, list.DataProvider.Select(each => each.text));
      Assert.Equal("1/3", config.Pager.Label.text);
      Assert.False(config.Pager.PrevPage.interactable);

      // The third press comes on the last page and leaves it there, as the 3/3 label then shows.
      config.Pager.OnNextPage();
      config.Pager.OnNextPage();
      config.Pager.OnNextPage();
      Assert.Equal(new[] { "7" }, list.DataProvider.Select(each => each.text));
      Assert.Equal("3/3", config.Pager.Label.text);
      Assert.False(config.Pager.NextPage.interactable);

      // With the second argument true the test expects the current page to be held within range:
      // page 3 no longer exists among the two pages of 1 to 4, so page 2, holding only 4, is
      // shown.
      list.UpdateData(Enumerable.Range(1, 4), true);
      Assert.Equal(new[] { "4" }, list.DataProvider.Select(each => each.text));
      Assert.Equal("2/2", config.Pager.Label.text);
    }
  }
}
