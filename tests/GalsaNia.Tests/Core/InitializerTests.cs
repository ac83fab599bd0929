/*
 * Checks ApplicationInitializer on services from ServiceManager. Each service logs its
 * InitializeSelf and DeInitializeSelf, and the bus announcements are logged beside them. The log
 * therefore shows the order in which services start, finish, wait on dependencies and are torn
 * down.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class InitializerTests {
    /// <summary>
    /// A type of its own, so the locator can register it and share one log among all services.
    /// </summary>
    public class Log : List<string> { }

    public abstract class Recorded : InitializableService {
      private readonly Log _log;
      protected Recorded(IMessageBus bus, Log log) : base(bus) { _log = log; }
      protected override void InitializeSelf() { _log.Add(GetType().Name); }
      protected override void DeInitializeSelf() { _log.Add("-" + GetType().Name); }
    }

    public class First : Recorded {
      public First(IMessageBus bus, Log log) : base(bus, log) { }
      public override InitPriority Priority { get { return InitPriority.Framework; } }
      protected override void InitializeSelf() { base.InitializeSelf(); IsInitializedSelf = true; }
    }

    public class Slow : Recorded {
      public Slow(IMessageBus bus, Log log) : base(bus, log) { }
      /// <summary>
      /// Slow's InitializeSelf logs but leaves it unfinished; only Loaded marks it initialized.
      /// </summary>
      public void Loaded() { IsInitializedSelf = true; }
    }

    public class Dependent : Recorded {
      private readonly Slow _slow;
      public Dependent(IMessageBus bus, Log log, Slow slow) : base(bus, log) { _slow = slow; }
      public override InitPriority Priority { get { return InitPriority.High; } }
      protected override IEnumerable<IInitializable> Dependencies { get { return new[] { _slow }; } }
      protected override void InitializeSelf() { base.InitializeSelf(); IsInitializedSelf = true; }
    }

    [Fact]
    public void ServicesStartByPriorityAfterTheirDependencies() {
      var locator = new ServiceManager();
      locator.RegisterSingleton<IMessageBus, MessageBus>();
      locator.RegisterSingleton<Log, Log>();
      locator.RegisterSingleton<IInitializer, ApplicationInitializer>();
      locator.RegisterSingleton<Slow, Slow>();
      locator.RegisterSingleton<Dependent, Dependent>();
      locator.RegisterSingleton<First, First>();
      var log = locator.GetService<Log>();
      var bus = locator.GetService<IMessageBus>();
      bus.Subscribe<InitializedMessage>(m => log.Add("init " + m.InitializedObject.GetType().Name));
      bus.Subscribe<AllInitializedMessage>(m => log.Add("all"));

      locator.GetService<IInitializer>().Initialize();
      // Dependent waits despite its High priority, since Slow has not finished; Slow's start has
      // run but is not announced.
      Assert.Equal(new[] { "First", "init First", "Slow" }, log);
      locator.GetService<Slow>().Loaded();
      // Loaded announces Slow, which lets Dependent start, and only after that is
      // AllInitializedMessage published.
      Assert.Equal(new[] { "First", "init First", "Slow", "init Slow", "Dependent", "init Dependent", "all" }, log);

      log.Clear();
      bus.Publish(new DeInitializeApplicationMessage(this));
      // The de-initialize message tears all three down, leaving First reporting not initialized.
      Assert.Equal(new[] { "-Slow", "-Dependent", "-First" }, log);
      Assert.False(locator.GetService<First>().IsInitialized);
    }
  }
}
