// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>An object of the hierarchy: holds its components (the first is always its Transform) and its active state.</summary>
  public sealed class GameObject : Object {
    internal static readonly List<GameObject> All = new List<GameObject>();
    internal readonly List<Component> Components = new List<Component>();
    bool _activeSelf = true;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, new Type[0]) { }
    public GameObject(string name, params Type[] components) {
      this.name = name;
      Components.Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
      Components[0].Attach(this);
      All.Add(this);
      foreach (var t in components) AddComponent(t);
    }

    public Transform transform { get { return (Transform)Components[0]; } }
    public GameObject gameObject { get { return this; } }
    /// <summary>
    /// Any string is stored as the tag in this stub, unlike Unity, which reports an error when the
    /// tag is not one defined in the project.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    /// <summary>
    /// Any integer is stored as the layer in this stub, unlike Unity, which reports an error for a
    /// layer outside 0 to 31.
    /// </summary>
    public int layer { get; set; }
    public bool activeSelf { get { return _activeSelf; } }
    public bool activeInHierarchy {
      get { return !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public bool CompareTag(string tag) { return this.tag == tag; }

    #region Active state
    public void SetActive(bool value) {
      if (_activeSelf == value || _destroyed) return;
      bool was = activeInHierarchy;
      _activeSelf = value;
      if (was != activeInHierarchy) ActivationChanged(!was);
    }

    internal void SetActiveQuiet(bool value) { _activeSelf = value; }

    /// <summary>Tells every behaviour below this object (itself included) that it became active or inactive.</summary>
    internal void ActivationChanged(bool active) {
      foreach (var c in Components.ToList()) (c as MonoBehaviour)?.HierarchyActiveChanged(active);
      foreach (var child in transform.Children.ToList())
        if (child.gameObject._activeSelf) child.gameObject.ActivationChanged(active);
    }

    /// <summary>Runs Awake/OnEnable on a freshly built (cloned) hierarchy if it is active.</summary>
    internal void Wake() { if (activeInHierarchy) ActivationChanged(true); }
    #endregion

    #region Components
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type componentType) {
      var c = AddComponentQuiet(componentType);
      if (c is MonoBehaviour mb && activeInHierarchy) mb.HierarchyActiveChanged(true);
      return c;
    }

    internal Component AddComponentQuiet(Type type) {
      if (typeof(Transform).IsAssignableFrom(type)) {
        if (type == typeof(RectTransform) && !(transform is RectTransform)) UseRectTransform();
        return transform;
      }
      foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (var t in new[] { req.m_Type0, req.m_Type1 })
          if (t != null && GetComponent(t) == null) AddComponent(t);
      if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type)) UseRectTransform();
      var c = (Component)Activator.CreateInstance(type, true);
      c.Attach(this);
      Components.Add(c);
      return c;
    }

    void UseRectTransform() {
      if (transform is RectTransform) return;
      var rect = new RectTransform();
      rect.Attach(this);
      transform.MoveTo(rect);
      Components[0] = rect;
    }

    public Component GetComponent(Type type) { return Components.FirstOrDefault(type.IsInstanceOfType); }
    public T GetComponent<T>() { return Components.OfType<T>().FirstOrDefault(); }
    public Component GetComponent(string type) { return Components.FirstOrDefault(c => c.GetType().Name == type); }
    public T[] GetComponents<T>() { return Components.OfType<T>().ToArray(); }
    public Component[] GetComponents(Type type) { return Components.Where(type.IsInstanceOfType).ToArray(); }

    public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
    public Component GetComponentInChildren(Type type, bool includeInactive = false) {
      return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
      return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
    }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
      var found = new List<Component>();
      CollectInChildren(type, includeInactive, found);
      return found.ToArray();
    }
    void CollectInChildren(Type type, bool includeInactive, List<Component> found) {
      if (!includeInactive && !activeInHierarchy) return;
      found.AddRange(Components.Where(type.IsInstanceOfType));
      foreach (var child in transform.Children.ToList()) child.gameObject.CollectInChildren(type, includeInactive, found);
    }

    public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
    public T[] GetComponentsInParent<T>(bool includeInactive = false) {
      var found = new List<T>();
      for (var t = transform; t != null; t = t.parent)
        if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.Components.OfType<T>());
      return found.ToArray();
    }
    #endregion

    #region Messages
    public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
    public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
    public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) {
      if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
    public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
    public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
    /// <summary>Calls the method on every behaviour of this object and of each of its parents.</summary>
    public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
      bool received = false;
      for (var t = transform; t != null; t = t.parent) received |= t.gameObject.Deliver(methodName, value);
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    bool Deliver(string methodName, object value) {
      if (!activeInHierarchy) return false;
      bool received = false;
      foreach (var mb in Components.OfType<MonoBehaviour>().ToList()) {
        // Disabled behaviours are skipped here, unlike Unity, whose SendMessage and
        // SendMessageUpwards still call the method on a disabled behaviour of an active object.
        if (!mb.enabled) continue;
        var method = MonoBehaviour.FindMethod(mb.GetType(), methodName, value);
        if (method == null) continue;
        received = true;
        var ps = method.GetParameters();
        var result = MonoBehaviour.CallSafely(mb, method, ps.Length == 0 ? null : new[] { value });
        // As in Unity, a handler that returns an enumerator runs as a coroutine.
        if (result is IEnumerator routine) mb.StartCoroutine(routine);
      }
      return received;
    }
    #endregion

    #region Find and destroy
    /// <summary>Finds an active object by name, or by a path such as "Canvas/Window/Title".</summary>
    public static GameObject Find(string name) {
      var parts = name.TrimStart('/').Split('/');
      foreach (var go in All.ToList()) {
        if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
        var t = go.transform;
        int i = parts.Length - 1;
        while (i > 0 && t.parent != null && t.parent.name == parts[i - 1]) { t = t.parent; i--; }
        if (i == 0 && (!name.StartsWith("/") || t.parent == null)) return go;
      }
      return null;
    }

    internal void DestroyHierarchy() {
      if (_destroyed) return;
      foreach (var child in transform.Children.ToList()) child.gameObject.DestroyHierarchy();
      foreach (var c in Components.ToList()) (c as MonoBehaviour)?.DestroyBehaviour();
      transform.SetParentQuiet(null);
      foreach (var c in Components) c._destroyed = true;
      _destroyed = true;
      All.Remove(this);
    }
    #endregion
  }
}
