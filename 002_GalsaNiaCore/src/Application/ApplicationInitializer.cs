using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Core.Application {
  /// <summary>
  /// Initializes every IInitializable singleton of the locator in order of Priority, then
  /// PriorityNum; a service whose dependencies are not initialized yet starts once they are.
  /// Each service that becomes initialized is announced with an InitializedMessage (an
  /// InitializableService announces itself). AllInitializedMessage follows once every service
  /// is initialized. A
  /// DeInitializeApplicationMessage tears the services down in reverse order.
  /// </summary>
  public class ApplicationInitializer : IInitializer {
    private readonly IMessageBus _bus;
    private readonly ServiceManager _locator;
    private List<IInitializable> _services = new List<IInitializable>();
    private readonly HashSet<IInitializable> _announced = new HashSet<IInitializable>();
    private MessageSubscriptionToken _initializedToken;
    private bool _running;
    private bool _allInitialized;

    public ApplicationInitializer(IMessageBus bus, ServiceManager locator) {
      _bus = bus;
      _locator = locator;
      _bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApplication);
    }

    public void Initialize() {
      _services = _locator.GetServices<IInitializable>().OrderBy(each => each.Priority).ThenBy(each => each.PriorityNum).ToList();
      _allInitialized = false;
      _initializedToken = _bus.Subscribe<InitializedMessage>(OnInitialized);
      foreach (var service in _services) {
        var initializableService = service as InitializableService;
        if (initializableService != null) {
          initializableService.SelfInitialized = OnSelfInitialized;
        }
        service.Initialize();
      }
      _running = true;
      Check();
    }

    private void OnInitialized(InitializedMessage message) {
      Check();
    }

    private void OnSelfInitialized(InitializableService service) {
      Check();
    }

    private void Check() {
      if (!_running) {
        return;
      }
      foreach (var service in _services.Where(each => !(each is InitializableService) && each.IsInitialized && _announced.Add(each)).ToList()) {
        _bus.Publish(new InitializedMessage(this, service));
      }
      if (!_allInitialized && _services.All(each => each.IsInitialized)) {
        _allInitialized = true;
        _bus.Publish(new AllInitializedMessage(this));
      }
    }

    private void OnDeInitializeApplication(DeInitializeApplicationMessage message) {
      _running = false;
      if (_initializedToken != null) {
        _initializedToken.Dispose();
        _initializedToken = null;
      }
      for (var i = _services.Count - 1; i >= 0; i--) {
        var initializableService = _services[i] as InitializableService;
        if (initializableService != null) {
          initializableService.SelfInitialized = null;
        }
        _services[i].DeInitialize();
      }
      _announced.Clear();
      _allInitialized = false;
    }
  }
}
