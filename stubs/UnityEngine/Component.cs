// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  /// <summary>A part of a GameObject; forwards the GameObject's lookups.</summary>
  public class Component : Object {
    GameObject _gameObject;

    internal void Attach(GameObject go) { _gameObject = go; }

    public GameObject gameObject { get { return _gameObject; } }
    public Transform transform { get { return _gameObject.transform; } }
    public override string name { get { return _gameObject?.name; } set { if (_gameObject != null) _gameObject.name = value; } }
    public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

    public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
    public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
    public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
    public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
    public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

    public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
    public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
    public void SendMessageUpwards(string methodName) { _gameObject.SendMessageUpwards(methodName); }
    public void SendMessageUpwards(string methodName, object value) { _gameObject.SendMessageUpwards(methodName, value); }
    public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
      _gameObject.SendMessageUpwards(methodName, value, options);
    }

    /// <summary>Removes this component from its GameObject (Destroy of a component).</summary>
    internal void DestroyComponent() {
      // Destroying a Transform here removes its whole GameObject and hierarchy, whereas Unity
      // refuses to destroy a Transform component and leaves the object in place.
      if (this is Transform) { _gameObject.DestroyHierarchy(); return; }
      (this as MonoBehaviour)?.DestroyBehaviour();
      _gameObject.Components.Remove(this);
      _destroyed = true;
    }
  }

  /// <summary>A component that can be switched on and off.</summary>
  public class Behaviour : Component {
    bool _enabled = true;

    public bool enabled {
      get { return _enabled; }
      set {
        if (_enabled == value) return;
        _enabled = value;
        (this as MonoBehaviour)?.EnabledChanged();
      }
    }

    public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
  }

  public enum Space { World, Self }

  /// <summary>Position, rotation and scale of an object, and its place in the hierarchy.</summary>
  public class Transform : Component, IEnumerable {
    internal readonly List<Transform> Children = new List<Transform>();
    Transform _parent;

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    #region Hierarchy
    public Transform parent { get { return _parent; } set { SetParent(value, true); } }
    public int childCount { get { return Children.Count; } }
    public Transform GetChild(int index) { return Children[index]; }
    public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }

    public void SetParent(Transform parent) { SetParent(parent, true); }
    public void SetParent(Transform parent, bool worldPositionStays) {
      if (parent == _parent) return;
      Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
      bool wasActive = gameObject.activeInHierarchy;
      SetParentQuiet(parent);
      if (worldPositionStays) {
        localRotation = _parent == null ? rot : Quaternion.Inverse(_parent.rotation) * rot;
        var ps = _parent == null ? Vector3.one : _parent.lossyScale;
        localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        position = pos;
      }
      if (wasActive != gameObject.activeInHierarchy) gameObject.ActivationChanged(!wasActive);
    }

    internal void SetParentQuiet(Transform parent) {
      _parent?.Children.Remove(this);
      _parent = parent;
      parent?.Children.Add(this);
    }

    public int GetSiblingIndex() { return _parent == null ? 0 : _parent.Children.IndexOf(this); }

    public void DetachChildren() { foreach (var c in Children.ToList()) c.SetParent(null, true); }

    /// <summary>Finds a child by name, or a descendant by a path such as "a/b".</summary>
    public Transform Find(string name) {
      Transform t = this;
      foreach (var part in name.Split('/')) {
        t = t.Children.FirstOrDefault(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }
    public Transform FindChild(string name) { return Find(name); }

    /// <summary>Hands parent, children and local values over to another transform (the object becomes a UI object).</summary>
    internal void MoveTo(Transform other) {
      CopyTo(other);
      var p = _parent;
      int index = GetSiblingIndex();
      SetParentQuiet(null);
      if (p != null) { other._parent = p; p.Children.Insert(index, other); }
      foreach (var c in Children) { c._parent = other; other.Children.Add(c); }
      Children.Clear();
    }

    internal void CopyTo(Transform other) {
      other.localPosition = localPosition; other.localRotation = localRotation; other.localScale = localScale;
      if (this is RectTransform a && other is RectTransform b) {
        b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta;
      }
    }
    #endregion

    #region World space
    public Vector3 position {
      get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
      set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
    }
    public Quaternion rotation {
      get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
      set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }
    public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
    public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
    public Vector3 forward { get { return rotation * Vector3.forward; } }

    public Vector3 TransformPoint(Vector3 p) {
      var local = localPosition + localRotation * Vector3.Scale(localScale, p);
      return _parent == null ? local : _parent.TransformPoint(local);
    }
    public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
    public Vector3 InverseTransformPoint(Vector3 p) {
      var inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
      var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
      return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
    }

    public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
    public void Translate(Vector3 translation, Space relativeTo) {
      position += relativeTo == Space.World ? translation : rotation * translation;
    }
    public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

    internal Matrix4x4 WorldToLocalMatrix() {
      var s = lossyScale;
      return Matrix4x4.Scale(new Vector3(Div(1f, s.x), Div(1f, s.y), Div(1f, s.z)))
             * Matrix4x4.Rotate(Quaternion.Inverse(rotation)) * Matrix4x4.Translate(-position);
    }

    static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    #endregion
  }

  /// <summary>Transform of a UI object: anchors, pivot and size. The anchored position is the local position's x/y.</summary>
  public sealed class RectTransform : Transform {
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

    public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

    /// <summary>
    /// Unity measures the anchored position from the anchors' reference point, so there it differs
    /// from the local position whenever that point lies away from the parent's pivot; in this stub
    /// the two always share x and y.
    /// </summary>
    public Vector2 anchoredPosition {
      get { return new Vector2(localPosition.x, localPosition.y); }
      set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    /// <summary>The rectangle in local space: size from sizeDelta plus the anchors' share of the parent's size.</summary>
    public Rect rect {
      get {
        var parentRect = parent as RectTransform;
        var parentSize = parentRect == null ? Vector2.zero : parentRect.rect.size;
        float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x;
        float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y;
        return new Rect(-pivot.x * w, -pivot.y * h, w, h);
      }
    }

  }
}
