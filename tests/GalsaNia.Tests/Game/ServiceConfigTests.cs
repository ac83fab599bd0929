/*
 * Checks that the farm mobile service config registers its services on a fresh locator, reading
 * the full singleton list through ServiceManager's non-public generic GetServices.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Games.FarmMobile;
using GalsaNia.Quatatia.WebServices;
using Xunit;

namespace GalsaNia.Tests.Game {
  [Collection("ServiceLocator")]
  public class ServiceConfigTests {
    /// <summary>What the start registers besides the game's config.</summary>
    public class CoroutineStarter : ICoroutineStarter {
      public void StartCoroutine(IEnumerator routine) { }
    }

    [Fact]
    public void TheLocatorCreatesEveryRegisteredService() {
      var locator = new ServiceManager();
      ServiceLocator.Instance = locator;
      locator.RegisterSingleton<ICoroutineStarter, CoroutineStarter>();
      new FarmMobileServiceConfig().ConfigureServiceLocator(locator);

      // Invoked by reflection with object as the type argument to list every service; GetMethod
      // returns null if the method is renamed or its binding changes, and the call then throws.
      var singletons = ((IEnumerable<object>)typeof(ServiceManager).GetMethod("GetServices", BindingFlags.Instance | BindingFlags.NonPublic)
        .MakeGenericMethod(typeof(object)).Invoke(locator, null)).ToList();

      Assert.NotEmpty(singletons);
      Assert.Contains(singletons, each => each is FarmMobileFactoryManager);
      Assert.NotNull(locator.GetService<UtilService>());
    }
  }
}
