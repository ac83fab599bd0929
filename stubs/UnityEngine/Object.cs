// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>Base of every engine object. A destroyed object compares equal to null, as in Unity.</summary>
  public class Object {
    static int _nextId;
    readonly int _id = ++_nextId;
    internal bool _destroyed;

    public virtual string name { get; set; }

    public int GetInstanceID() { return _id; }

    public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }
    public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !IsAlive(this)); }
    public override int GetHashCode() { return _id; }

    static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

    public static bool operator ==(Object a, Object b) {
      if (!IsAlive(a) || !IsAlive(b)) return !IsAlive(a) && !IsAlive(b);
      return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return IsAlive(o); }

    #region Destroy
    /// <summary>Destroys at the end of the current frame (or after t seconds), as in Unity.</summary>
    public static void Destroy(Object obj, float t = 0f) {
      if (!IsAlive(obj)) return;
      PlayerLoop.QueueDestroy(obj, t);
    }

    internal static void DestroyNow(Object obj) {
      if (!IsAlive(obj)) return;
      if (obj is GameObject go) go.DestroyHierarchy();
      else if (obj is Component c) c.DestroyComponent();
      else obj._destroyed = true;
    }
    #endregion

    #region Find
    public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    public static Object FindObjectOfType(Type type, bool includeInactive) { return FindObjectsOfType(type, includeInactive).FirstOrDefault(); }
    public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) {
      var found = new List<Object>();
      foreach (var go in GameObject.All.ToList()) {
        if (!go.activeInHierarchy && !includeInactive) continue;
        if (type.IsInstanceOfType(go)) found.Add(go);
        found.AddRange(go.Components.Where(c => type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)));
      }
      return found.ToArray();
    }
    #endregion

    #region Instantiate
    public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
    public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
    public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) {
      return Clone(original, parent, instantiateInWorldSpace, null, null);
    }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      return Clone(original, null, true, position, rotation);
    }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) {
      return Clone(original, parent, true, position, rotation);
    }
    public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
    public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
      return (T)Instantiate((Object)original, parent, worldPositionStays);
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
      return (T)Instantiate((Object)original, position, rotation);
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
      return (T)Instantiate((Object)original, position, rotation, parent);
    }

    /// <summary>Clones a GameObject hierarchy (components' fields copied shallowly, references inside the hierarchy
    /// pointed at the copies), then wakes the copy (Awake/OnEnable) as Unity does.</summary>
    static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) {
      if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
      GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
      if (sourceGo == null) {
        // Any object that is neither a GameObject nor a Component is copied with MemberwiseClone,
        // so its reference fields stay shared with the original; Unity's Instantiate copies such
        // objects through serialization instead.
        var copy = (Object)original.MemberwiseClone();
        typeof(Object).GetField("_id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++_nextId);
        copy.name = original.name + "(Clone)";
        return copy;
      }
      var map = new Dictionary<Object, Object>();
      var clone = CopyHierarchy(sourceGo, map);
      foreach (var pair in map)
        if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
      clone.name = sourceGo.name + "(Clone)";
      if (parent != null) clone.transform.SetParent(parent, worldSpace);
      if (position.HasValue) clone.transform.position = position.Value;
      if (rotation.HasValue) clone.transform.rotation = rotation.Value;
      clone.Wake();
      return original is GameObject ? clone : map[original];
    }

    static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map) {
      var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
      copy.SetActiveQuiet(source.activeSelf);
      copy.tag = source.tag;
      copy.layer = source.layer;
      source.transform.CopyTo(copy.transform);
      map[source] = copy;
      map[source.transform] = copy.transform;
      foreach (var c in source.Components) {
        if (c is Transform) continue;
        map[c] = copy.AddComponentQuiet(c.GetType());
      }
      foreach (Transform child in source.transform) {
        var childCopy = CopyHierarchy(child.gameObject, map);
        childCopy.transform.SetParentQuiet(copy.transform);
      }
      return copy;
    }

    static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
      for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          // Every instance field not marked NonSerialized is copied, private ones included, while
          // UnityEvent fields are not copied at all; Unity copies only serialized fields and does
          // copy a UnityEvent's persistent listeners.
          if (f.IsNotSerialized || f.IsInitOnly || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
          f.SetValue(dst, Remap(f.GetValue(src), map));
        }
    }

    static object Remap(object value, Dictionary<Object, Object> map) {
      if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
      if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) {
        var copy = (Array)array.Clone();
        for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
        return copy;
      }
      if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0])) {
        var copy = (IList)Activator.CreateInstance(value.GetType());
        foreach (var item in list) copy.Add(Remap(item, map));
        return copy;
      }
      // Any other value comes back as the same reference, so the copy shares lists of plain values
      // and serializable class instances with the original; Unity gives the copy its own
      // instances.
      return value;
    }
    #endregion
  }

  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
