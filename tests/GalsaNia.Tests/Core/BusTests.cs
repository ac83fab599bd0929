/*
 * Checks the message bus. A handler gets messages of its own type or of an interface they
 * implement, until its token is disposed or unsubscribed. A token disposed by another handler
 * during a publish stops delivery to it at once.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class BusTests {
    [Fact]
    public void SubscribersGetTheirMessagesUntilTheyLeave() {
      var bus = new MessageBus();
      var seen = new List<string>();
      var typed = bus.Subscribe<AllInitializedMessage>(m => seen.Add("all"));
      var any = bus.Subscribe<IMessage>(m => seen.Add("any"));
      bus.Subscribe<InitializedMessage>(m => seen.Add("init"));
      bus.Publish(new AllInitializedMessage(this));
      typed.Dispose();
      bus.Publish(new AllInitializedMessage(this));
      bus.Unsubscribe(any);
      bus.Publish(new AllInitializedMessage(this));
      // The first publish reaches "all" and "any", the second, after the typed token is disposed,
      // only "any", and the third nothing; the InitializedMessage handler never matches.
      Assert.Equal(new[] { "all", "any", "any" }, seen);
    }

    [Fact]
    public void HandlerRemovingAnotherDuringDeliveryKeepsTheMessageFromIt() {
      var bus = new MessageBus();
      var seen = new List<string>();
      MessageSubscriptionToken second = null;
      bus.Subscribe<AllInitializedMessage>(m => { seen.Add("first"); second.Dispose(); });
      second = bus.Subscribe<AllInitializedMessage>(m => seen.Add("second"));
      bus.Publish(new AllInitializedMessage(this));
      bus.Publish(new AllInitializedMessage(this));
      Assert.Equal(new[] { "first", "first" }, seen);
    }
  }
}
