/*
 * Checks that Navigator, fed only Navigate messages on a shared bus, tracks the open window by its
 * type name and publishes exactly one opened and one closed message.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class NavigatorTests {
    class MarketWindow { }

    [Fact]
    public void NavigatorFollowsWindowsShownAndClosed() {
      var bus = new MessageBus();
      var navigator = new Navigator(bus);
      var seen = new List<string>();
      bus.Subscribe<WindowOpenedMessage>(m => seen.Add("opened " + m.WindowType.Name));
      bus.Subscribe<WindowClosedMessage>(m => seen.Add("closed " + m.WindowType.Name));

      bus.Publish(new Navigate(this, typeof(MarketWindow), NavigateAction.Show));
      // A second Show of the already open window, this time with a mode, must add no second opened
      // message.
      bus.Publish(new Navigate(this, typeof(MarketWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
      Assert.True(navigator.IsWindowOpen("MarketWindow"));

      bus.Publish(new Navigate(this, typeof(MarketWindow), NavigateAction.Close));
      Assert.False(navigator.IsWindowOpen("MarketWindow"));
      Assert.Equal(new[] { "opened MarketWindow", "closed MarketWindow" }, seen);
    }
  }
}
