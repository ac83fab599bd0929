// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>
  /// A scripted component. The engine's messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
  /// OnApplicationQuit), public or private, are found by reflection and called where Unity calls them:
  /// Awake and OnEnable when the object is (or becomes) active, Start before the first Update, Update/LateUpdate
  /// each frame of <see cref="PlayerLoop"/>, OnDisable/OnDestroy on deactivation and destruction.
  /// </summary>
  public class MonoBehaviour : Behaviour {
    /// <summary>Behaviours that have been woken (Awake called) and not destroyed, in waking order.</summary>
    internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
    static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

    [NonSerialized] internal bool Awoken, Started, EnableCalled;

    public static void print(object message) { Debug.Log(message); }

    #region Messages
    internal static MethodInfo FindMessage(Type type, string name) {
      lock (Messages) {
        if (Messages.TryGetValue((type, name), out var m)) return m;
        for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
          m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
            null, Type.EmptyTypes, null);
        return Messages[(type, name)] = m;
      }
    }

    /// <summary>A method of the given name taking no argument or one argument that fits the value.</summary>
    internal static MethodInfo FindMethod(Type type, string name, object value) {
      for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
        var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .Where(m => m.Name == name).ToList();
        var fit = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null
                                                 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                  ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0)
                  ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && value == null
                                                    && !m.GetParameters()[0].ParameterType.IsValueType);
        if (fit != null) return fit;
      }
      return null;
    }

    /// <summary>Calls a method; an exception is logged, as the engine does, and the frame goes on.</summary>
    internal static object CallSafely(object target, MethodInfo method, object[] args) {
      try {
        return method.Invoke(target, args);
      } catch (TargetInvocationException e) {
        Debug.LogException(e.InnerException ?? e);
        return null;
      }
    }

    internal void SendEngineMessage(string name) {
      var m = FindMessage(GetType(), name);
      if (m == null) return;
      var result = CallSafely(this, m, null);
      if (result is IEnumerator routine && gameObject.activeInHierarchy) StartCoroutine(routine);
    }

    internal void HierarchyActiveChanged(bool active) {
      if (_destroyed) return;
      if (active) {
        if (!Awoken) {
          Awoken = true;
          Live.Add(this);
          SendEngineMessage("Awake");
        }
        if (enabled && !EnableCalled && gameObject.activeInHierarchy) {
          EnableCalled = true;
          SendEngineMessage("OnEnable");
        }
      } else {
        if (EnableCalled) {
          EnableCalled = false;
          SendEngineMessage("OnDisable");
        }
        StopAllCoroutines();
      }
    }

    internal void EnabledChanged() {
      if (!Awoken || !gameObject.activeInHierarchy) return;
      if (enabled && !EnableCalled) { EnableCalled = true; SendEngineMessage("OnEnable"); }
      else if (!enabled && EnableCalled) { EnableCalled = false; SendEngineMessage("OnDisable"); }
    }

    internal void DestroyBehaviour() {
      if (_destroyed) return;
      if (EnableCalled) { EnableCalled = false; SendEngineMessage("OnDisable"); }
      if (Awoken) SendEngineMessage("OnDestroy");
      StopAllCoroutines();
      CancelInvoke();
      Live.Remove(this);
      _destroyed = true;
    }
    #endregion

    #region Coroutines
    public Coroutine StartCoroutine(IEnumerator routine) {
      if (routine == null) throw new ArgumentNullException(nameof(routine));
      if (!gameObject.activeInHierarchy) {
        Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
        return null;
      }
      var c = new Coroutine(this, routine, null);
      PlayerLoop.Coroutines.Add(c);
      c.Step();
      return c;
    }

    public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
    public Coroutine StartCoroutine(string methodName, object value) {
      var m = FindMethod(GetType(), methodName, value);
      if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
      var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
      var c = StartCoroutine(routine);
      if (c != null) c.MethodName = methodName;
      return c;
    }

    /// <summary>Stops the coroutine started with this very enumerator (a new enumerator stops nothing, as in Unity).</summary>
    public void StopCoroutine(IEnumerator routine) { Stop(c => c.Root == routine); }
    public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
    public void StopCoroutine(string methodName) { Stop(c => c.MethodName == methodName); }
    public void StopAllCoroutines() { Stop(c => true); }

    void Stop(Func<Coroutine, bool> which) {
      foreach (var c in PlayerLoop.Coroutines.Where(c => c.Owner == this && which(c)).ToList()) c.Finish();
    }
    #endregion

    #region Invoke
    public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

    /// <summary>Calls the method after time seconds, then every repeatRate seconds (0: once).</summary>
    public void InvokeRepeating(string methodName, float time, float repeatRate) {
      PlayerLoop.Invokes.Add(new PlayerLoop.PendingInvoke { Owner = this, Method = methodName, Due = Time.time + time, Repeat = repeatRate });
    }

    public void CancelInvoke() { PlayerLoop.Invokes.RemoveAll(i => i.Owner == this); }
    public void CancelInvoke(string methodName) { PlayerLoop.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
    #endregion
  }

  public class YieldInstruction {
  }

  /// <summary>Resumes the coroutine once this many seconds of game time have passed.</summary>
  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float Seconds;
    public WaitForSeconds(float seconds) { Seconds = seconds; }
  }

  /// <summary>Resumes the coroutine at the end of the frame, after LateUpdate.</summary>
  public sealed class WaitForEndOfFrame : YieldInstruction {
  }

  /// <summary>A running coroutine: a stack of enumerators (a yielded enumerator runs nested) and what it waits for.</summary>
  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour Owner;
    internal readonly IEnumerator Root;
    internal string MethodName;
    readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
    internal object Waiting;
    internal int WaitFrame;
    internal float WaitStart;
    internal bool Done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
      Owner = owner; Root = routine; MethodName = methodName;
      _stack.Push(routine);
    }

    internal void Finish() {
      Done = true;
      _stack.Clear();
      PlayerLoop.Coroutines.Remove(this);
    }

    /// <summary>Runs the coroutine until its next yield.</summary>
    internal void Step() {
      while (!Done) {
        var top = _stack.Peek();
        bool moved;
        try {
          moved = top.MoveNext();
        } catch (Exception e) {
          Debug.LogException(e);
          Finish();
          return;
        }
        if (!moved) {
          _stack.Pop();
          if (_stack.Count > 0) continue;
          Finish();
          foreach (var waiting in PlayerLoop.Coroutines.Where(c => c.Waiting == this).ToList()) waiting.Step();
          return;
        }
        if (top.Current is IEnumerator nested) { _stack.Push(nested); continue; }
        Waiting = top.Current;
        WaitFrame = Time.frameCount;
        WaitStart = Time.time;
        return;
      }
    }

    /// <summary>Whether what the coroutine waits for has come (WaitForEndOfFrame is resumed by the loop's own phase).</summary>
    internal bool Ready(bool endOfFrame) {
      switch (Waiting) {
        case WaitForEndOfFrame _: return endOfFrame;
        case WaitForSeconds w: return !endOfFrame && Time.time >= WaitStart + w.Seconds;
        case Coroutine other: return !endOfFrame && other.Done;
        case AsyncOperation op: return !endOfFrame && op.isDone;
        default: return !endOfFrame && Time.frameCount > WaitFrame;
      }
    }
  }
}
