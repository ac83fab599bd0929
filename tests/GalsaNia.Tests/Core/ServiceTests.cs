/*
 * Checks ServiceManager: singletons are shared, per-request services are built anew through a
 * constructor the manager picks from what is registered, aliases lead to the same singleton, and
 * unregistered services resolve to null. The last test resolves ApplicationUpdater and a Ticker
 * and checks that updatables are ticked until they return false. The small types declared here are
 * just what these registrations need.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class ServiceTests {
    public interface IStore { }

    public interface IBalance { }

    public class Store : IStore, IBalance { }

    /// <summary>
    /// The two constructors show which one the manager picks: while IStore is unregistered the
    /// bus-only one is used and Store stays null; once IStore is registered, the two-argument one
    /// is used.
    /// </summary>
    public class Shop {
      public Shop(IMessageBus bus, IStore store) { Bus = bus; Store = store; }
      public Shop(IMessageBus bus) { Bus = bus; }
      public IMessageBus Bus { get; private set; }
      public IStore Store { get; private set; }
    }

    public class Ticker : IUpdatable {
      public readonly System.Collections.Generic.List<float> Ticks = new System.Collections.Generic.List<float>();
      public void SetUpdater(IUpdater updater) { updater.AddUpdatable(this); }
      /// <summary>
      /// Returning false asks the updater to drop this updatable: 0.5 is recorded with one tick, so
      /// it returns true; 0.25 makes two, so it returns false; 1 is then never recorded.
      /// </summary>
      public bool TimedUpdate(float dtime) { Ticks.Add(dtime); return Ticks.Count < 2; }
    }

    [Fact]
    public void ServicesAreBuiltThroughTheirConstructor() {
      var locator = new ServiceManager();
      locator.RegisterSingleton<IMessageBus, MessageBus>();
      locator.RegisterPerRequest<Shop, Shop>();
      var first = locator.GetService<Shop>();
      // Each request builds a new Shop, but both share the singleton bus.
      Assert.NotSame(first, locator.GetService<Shop>());
      Assert.Same(locator.GetService<IMessageBus>(), first.Bus);
      Assert.Null(first.Store);
      locator.RegisterSingleton<IStore, Store>();
      // A registration made after the first resolve is honoured on the next request.
      Assert.Same(locator.GetService<IStore>(), locator.GetService<Shop>().Store);
    }

    [Fact]
    public void AliasAndImplementationReachTheSameSingleton() {
      var locator = new ServiceManager();
      locator.RegisterSingleton<IStore, Store>();
      locator.RegisterAlias<IBalance, IStore>();
      Assert.Same(locator.GetService<IStore>(), locator.GetService<IBalance>());
      // Asking for the concrete Store type also yields the IStore singleton.
      Assert.Same(locator.GetService<IStore>(), locator.GetService<Store>());
    }

    [Fact]
    public void UnregisteredServiceIsNullAndCannotBeInjected() {
      var locator = new ServiceManager();
      locator.RegisterPerRequest<Shop, Shop>();
      Assert.Null(locator.GetService<IStore>());
      // Both Shop constructors need IMessageBus, which is not registered, so building Shop throws
      // instead of returning null.
      Assert.Throws<InvalidOperationException>(() => locator.GetService<Shop>());
    }

    [Fact]
    public void UpdaterTicksTheUpdatablesHandedToIt() {
      var locator = new ServiceManager();
      locator.RegisterSingleton<IUpdater, ApplicationUpdater>();
      locator.RegisterSingleton<Ticker, Ticker>();
      var ticker = locator.GetService<Ticker>();
      var updater = locator.GetService<IUpdater>();
      // SetUpdater adds the ticker to the updater, so the Update calls that follow reach it.
      ticker.SetUpdater(updater);
      updater.Update(0.5f);
      updater.Update(0.25f);
      updater.Update(1f);
      Assert.Equal(new[] { 0.5f, 0.25f }, ticker.Ticks);
    }
  }
}
