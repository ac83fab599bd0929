using System;
using UnityEngine;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>
  /// What a scene or prefab holds for a screen (not shipped): the component on its own object, and
  /// under it an object for each of its engine fields (GameObject, Text, Button, Toggle, ...).
  /// </summary>
  internal static class Scene {
    /// <summary>
    /// Without a parent the object starts inactive (a prefab, or a screen to open by SetActive).
    /// </summary>
    public static Component Build(Type type, Transform parent = null) {
      var go = new GameObject(type.Name);
      if (parent == null) go.SetActive(false);
      else go.transform.SetParent(parent, false);
      var component = go.AddComponent(type);
      if (type.Assembly == typeof(GameObject).Assembly) return component;
      foreach (var field in type.GetFields()) {
        if (field.GetValue(component) != null) continue;
        if (field.FieldType == typeof(GameObject) || field.FieldType == typeof(Transform)) {
          var child = new GameObject(field.Name);
          child.transform.SetParent(go.transform, false);
          field.SetValue(component, field.FieldType == typeof(Transform) ? child.transform : child);
        } else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == typeof(GameObject).Assembly && !field.FieldType.IsAbstract) {
          field.SetValue(component, Build(field.FieldType, go.transform));
        }
      }
      return component;
    }

    public static T Build<T>(Transform parent = null) where T : Component {
      return (T)Build(typeof(T), parent);
    }
  }
}
