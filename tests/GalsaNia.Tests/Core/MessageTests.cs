/*
 * Checks that a message rejects a null sender. It also checks that Observable<int> raises
 * ValueChanged on both the setter and SetValue, converts to int, and rejects a value of another
 * type with InvalidCastException.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class MessageTests {
    [Fact]
    public void MessageNeedsASender() {
      Assert.Throws<ArgumentNullException>(() => new AllInitializedMessage(null));
    }

    [Fact]
    public void ObservableNotifiesEachSet() {
      var observable = new Observable<int>(1);
      var seen = new List<int>();
      observable.ValueChanged += () => seen.Add(observable.Value);
      observable.Value = 2;
      observable.SetValue(3);
      Assert.Equal(new[] { 2, 3 }, seen);
      Assert.Equal(3, (int)observable);
      Assert.Throws<InvalidCastException>(() => observable.SetValue("x"));
    }
  }
}
