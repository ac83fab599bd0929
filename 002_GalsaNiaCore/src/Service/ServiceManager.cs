using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using GalsaNia.Core.Application;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Service {
  /// <summary>
  /// Creates each registered service through its constructor, resolving the constructor's
  /// parameters from itself (the longest constructor it can serve wins). A singleton is created
  /// once per implementation type, a per-request service on every resolve, and an alias resolves
  /// to its target's registration. Registering a type again overrides the earlier registration
  /// for GetService; both stay in GetServices. A type registered only as an implementation
  /// resolves to that registration.
  /// </summary>
  public class ServiceManager : IServiceLocator {
    #region Nested Types
    private class Registration {
      public Type Implementation;
      public bool Singleton;
      public Type Target;
    }
    #endregion

    #region Private Members
    private readonly Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();
    private readonly List<Registration> _order = new List<Registration>();
    private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
    private readonly HashSet<Type> _creating = new HashSet<Type>();
    #endregion

    public ServiceManager() {
      _singletons[typeof(ServiceManager)] = this;
      Add(typeof(IServiceLocator), new Registration { Implementation = typeof(ServiceManager), Singleton = true });
    }

    #region Registration
    public void RegisterSingleton<TInterface, TImplementation>() where TImplementation : TInterface {
      Add(typeof(TInterface), new Registration { Implementation = typeof(TImplementation), Singleton = true });
    }

    public void RegisterPerRequest<TInterface, TImplementation>() where TImplementation : TInterface {
      Add(typeof(TInterface), new Registration { Implementation = typeof(TImplementation) });
    }

    /// <summary>
    /// An object made outside the locator (such as the start component) served as a singleton.
    /// </summary>
    public void RegisterInstance<TInterface>(TInterface instance) {
      _singletons[instance.GetType()] = instance;
      Add(typeof(TInterface), new Registration { Implementation = instance.GetType(), Singleton = true });
    }

    /// <summary>
    /// TAlias resolves to whatever TTarget resolves to, which must also be a TAlias.
    /// </summary>
    public void RegisterAlias<TAlias, TTarget>() {
      Add(typeof(TAlias), new Registration { Target = typeof(TTarget) });
    }

    private void Add(Type type, Registration registration) {
      List<Registration> list;
      if (!_registrations.TryGetValue(type, out list)) {
        _registrations[type] = list = new List<Registration>();
      }
      list.Add(registration);
      _order.Add(registration);
    }
    #endregion

    #region Resolving
    public T GetService<T>() {
      if (!CanResolve(typeof(T))) {
        Logger.Log("No service registered for " + typeof(T).FullName, LogLevel.Warning);
        return default(T);
      }
      return (T)Resolve(typeof(T));
    }

    /// <summary>
    /// Every singleton whose implementation is a T, each created once, in registration order.
    /// </summary>
    internal IEnumerable<T> GetServices<T>() {
      var seen = new HashSet<Type>();
      return _order.Where(r => r.Singleton && typeof(T).IsAssignableFrom(r.Implementation) && seen.Add(r.Implementation))
        .ToList().Select(r => (T)Create(r)).ToList();
    }

    private bool CanResolve(Type type) {
      return _registrations.ContainsKey(type) || _order.Any(r => r.Implementation == type);
    }

    private object Resolve(Type type) {
      List<Registration> list;
      if (_registrations.TryGetValue(type, out list)) {
        return Create(list[list.Count - 1]);
      }
      return Create(_order.Last(r => r.Implementation == type));
    }

    private object Create(Registration registration) {
      if (registration.Target != null) {
        if (!CanResolve(registration.Target)) {
          throw new InvalidOperationException("Alias target " + registration.Target.FullName + " is not registered");
        }
        return Resolve(registration.Target);
      }
      object instance;
      var type = registration.Implementation;
      if (registration.Singleton && _singletons.TryGetValue(type, out instance)) {
        return instance;
      }
      if (!_creating.Add(type)) {
        throw new InvalidOperationException("Circular dependency while creating " + type.FullName);
      }
      try {
        instance = Construct(type);
      } finally {
        _creating.Remove(type);
      }
      if (registration.Singleton) {
        _singletons[type] = instance;
      }
      return instance;
    }

    private object Construct(Type type) {
      foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)) {
        var parameters = constructor.GetParameters();
        if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue)) {
          continue;
        }
        var arguments = parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
        try {
          return constructor.Invoke(arguments);
        } catch (TargetInvocationException e) {
          ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
      }
      var missing = type.GetConstructors().SelectMany(c => c.GetParameters())
        .Where(p => !CanResolve(p.ParameterType) && !p.HasDefaultValue).Select(p => p.ParameterType.Name).Distinct();
      throw new InvalidOperationException("Cannot create " + type.FullName + ", unregistered: " + string.Join(", ", missing.ToArray()));
    }
    #endregion
  }
}
