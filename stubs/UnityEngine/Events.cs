// Stand-in for the Unity engine's events: not the engine, only what the game's files call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);

  /// <summary>Base of the events. Instantiate gives each copy its own (empty) events, as runtime listeners are not copied.</summary>
  public abstract class UnityEventBase {
  }

  /// <summary>A list of listeners called in the order they were added.</summary>
  public class UnityEvent : UnityEventBase {
    readonly List<UnityAction> _listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) { _listeners.Add(call); }
    public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
    public void RemoveAllListeners() { _listeners.Clear(); }
    public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
  }

  public class UnityEvent<T0> : UnityEventBase {
    readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
    public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
    public void RemoveAllListeners() { _listeners.Clear(); }
    public void Invoke(T0 arg0) { foreach (var l in _listeners.ToArray()) l(arg0); }
  }
}
