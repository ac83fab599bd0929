/*
 * Checks that SwipeListPager steps through a SwipeListContentProvider's pages and keeps its label
 * and buttons current.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class SwipeListTests {
    [Fact]
    public void PagerStepsThroughPagesOfTheConfiguredSize() {
      var config = new GameObject("list").AddComponent<SwipeListConfig>();
      config.ItemsPerPage = 3;
      var pager = new GameObject("pager").AddComponent<SwipeListPager>();
      pager.PageLabel = new GameObject("label").AddComponent<Text>();
      pager.LeftButton = new GameObject("left").AddComponent<Button>();
      pager.RightButton = new GameObject("right").AddComponent<Button>();
      var provider = new SwipeListContentProvider<Text, int>(config);
      provider.UpdateData(new[] { 1, 2, 3, 4, 5, 6, 7 });

      // Assigning the provider is enough to show the first page state: seven items at three per
      // page give three pages.
      pager.DataProvider = provider;
      Assert.Equal("1/3", pager.PageLabel.text);
      Assert.False(pager.LeftButton.interactable);

      pager.NextPage();
      pager.NextPage();
      pager.NextPage();
      Assert.Equal("3/3", pager.PageLabel.text);
      Assert.False(pager.RightButton.interactable);
      Assert.Equal(new[] { 7 }, provider.GetSubset(provider.CurrentPageIndex));

      // Item 5 sits on the second page (4, 5, 6), so the jump moves the pager there and the label
      // follows.
      Assert.Equal(5, provider.JumpToItem(each => each == 5));
      Assert.Equal("2/3", pager.PageLabel.text);
    }
  }
}
