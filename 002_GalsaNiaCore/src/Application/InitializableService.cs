using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application {
  /// <summary>
  /// Base of the services the initializer sets going. Initialize runs InitializeSelf once every
  /// dependency is initialized (waiting for their InitializedMessage if need be). The service is
  /// initialized when it has set IsInitializedSelf, now or later, and its dependencies are;
  /// it then publishes an InitializedMessage. DeInitialize runs DeInitializeSelf, disposes the
  /// subscriptions added for cleanup and clears IsInitializedSelf.
  /// </summary>
  public abstract class InitializableService : IInitializable {
    #region Members
    protected IMessageBus _bus;

    private bool _isInitializedSelf;
    private bool _started;
    private bool _selfInitialized;
    private MessageSubscriptionToken _dependencyToken;
    private readonly List<MessageSubscriptionToken> _cleanup = new List<MessageSubscriptionToken>();

    /// <summary>
    /// Called by the initializer once InitializeSelf has run.
    /// </summary>
    internal Action<InitializableService> SelfInitialized;
    #endregion

    protected InitializableService(IMessageBus bus) {
      _bus = bus;
    }

    #region Properties
    public virtual InitPriority Priority {
      get { return InitPriority.Normal; }
    }

    public virtual int PriorityNum {
      get { return 0; }
    }

    /// <summary>
    /// Services that must be initialized before InitializeSelf runs.
    /// </summary>
    protected virtual IEnumerable<IInitializable> Dependencies {
      get { return Enumerable.Empty<IInitializable>(); }
    }

    protected bool IsInitializedSelf {
      get { return _isInitializedSelf; }
      set {
        var was = IsInitialized;
        _isInitializedSelf = value;
        if (!was && IsInitialized) {
          _bus.Publish(new InitializedMessage(this, this));
        }
      }
    }

    public bool IsInitialized {
      get { return _isInitializedSelf && DependenciesInitialized; }
    }

    private bool DependenciesInitialized {
      get { return Dependencies.All(each => each == null || each.IsInitialized); }
    }
    #endregion

    #region IInitializable
    public void Initialize() {
      if (_started) {
        return;
      }
      _started = true;
      if (DependenciesInitialized) {
        RunInitializeSelf();
      } else {
        _dependencyToken = _bus.Subscribe<InitializedMessage>(OnDependencyInitialized);
      }
    }

    public void DeInitialize() {
      if (_dependencyToken != null) {
        _dependencyToken.Dispose();
        _dependencyToken = null;
      }
      if (_selfInitialized) {
        DeInitializeSelf();
      }
      foreach (var token in _cleanup) {
        token.Dispose();
      }
      _cleanup.Clear();
      _isInitializedSelf = false;
      _selfInitialized = false;
      _started = false;
    }
    #endregion

    protected virtual void InitializeSelf() {
    }

    protected virtual void DeInitializeSelf() {
    }

    /// <summary>
    /// The subscription is disposed on DeInitialize.
    /// </summary>
    protected void AddSubscribtionForCleanup(MessageSubscriptionToken token) {
      _cleanup.Add(token);
    }

    private void OnDependencyInitialized(InitializedMessage message) {
      if (!DependenciesInitialized) {
        return;
      }
      _dependencyToken.Dispose();
      _dependencyToken = null;
      RunInitializeSelf();
    }

    private void RunInitializeSelf() {
      InitializeSelf();
      _selfInitialized = true;
      if (SelfInitialized != null) {
        SelfInitialized(this);
      }
    }
  }
}
