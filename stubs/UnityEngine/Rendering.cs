// Stand-in for the Unity engine: not the engine, only what the game's files call.
// Rendering, physics, audio and animation play nothing here: their calls are accepted and their state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

  public class Renderer : Component {
    public bool enabled { get; set; } = true;
    public Material material { get; set; }
    public int sortingOrder { get; set; }
    public string sortingLayerName { get; set; } = "Default";

    /// <summary>World bounds: the transform's position (subclasses with a size widen them).</summary>
    public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    public Matrix4x4 worldToLocalMatrix { get { return transform.WorldToLocalMatrix(); } }
  }

  public sealed class SpriteRenderer : Renderer {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;

    public override Bounds bounds {
      get {
        if (sprite == null) return base.bounds;
        var size = Vector3.Scale(sprite.bounds.size, transform.lossyScale);
        return new Bounds(transform.TransformPoint(sprite.bounds.center), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
      }
    }
  }

  public sealed class MeshRenderer : Renderer {
  }

  public sealed class MeshFilter : Component {
    public Mesh mesh { get; set; } = new Mesh();
  }

  public sealed class MeshCollider : Component {
    public bool enabled { get; set; } = true;
    public Mesh sharedMesh { get; set; }
  }

  public sealed class BoxCollider : Component {
    public bool enabled { get; set; } = true;
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;
  }

  /// <summary>A camera looking down its forward axis: orthographic or perspective projection onto a
  /// screen of <see cref="Screen"/>'s size. Nothing is drawn; the point conversions compute.</summary>
  public sealed class Camera : Behaviour {
    public bool orthographic { get; set; }
    public float orthographicSize { get; set; } = 5f;
    public float fieldOfView { get; set; } = 60f;
    public float nearClipPlane { get; set; } = 0.3f;
    public int pixelWidth { get { return Screen.width; } }
    public int pixelHeight { get { return Screen.height; } }
    float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
    float tanHalfFov { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

    /// <summary>The first enabled camera tagged "MainCamera".</summary>
    public static Camera main {
      get {
        foreach (var c in FindObjectsOfType<Camera>()) if (c.gameObject.CompareTag("MainCamera")) return c;
        return null;
      }
    }

    public Vector3 WorldToViewportPoint(Vector3 position) {
      var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      if (orthographic) return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
      float d = p.z == 0f ? 1e-6f : p.z;
      return new Vector3(p.x / (d * tanHalfFov * aspect) * 0.5f + 0.5f, p.y / (d * tanHalfFov) * 0.5f + 0.5f, p.z);
    }

    public Vector3 ViewportToWorldPoint(Vector3 position) {
      float h = orthographic ? orthographicSize : position.z * tanHalfFov;
      var local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
      return transform.position + transform.rotation * local;
    }

    public Vector3 WorldToScreenPoint(Vector3 position) {
      var v = WorldToViewportPoint(position);
      return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }

    public Vector3 ScreenToViewportPoint(Vector3 position) {
      return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
    }

    public Ray ViewportPointToRay(Vector3 position) {
      if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
      return new Ray(transform.position, ViewportToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
    }

    public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
  }

  public static class RectTransformUtility {
    /// <summary>The screen point in the rectangle's local space (a screen-space canvas: no camera needed).</summary>
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
      var world = cam == null ? (Vector3)screenPoint : cam.ScreenPointToRay(screenPoint).origin;
      localPoint = rect.InverseTransformPoint(world);
      return true;
    }
  }

  public sealed class Canvas : Behaviour {
    public int sortingOrder { get; set; }
    public Camera worldCamera { get; set; }
  }

  /// <summary>Alpha and input blocking of a UI object and its children.</summary>
  public sealed class CanvasGroup : Behaviour {
    public float alpha { get; set; } = 1f;
    public bool interactable { get; set; } = true;
    public bool blocksRaycasts { get; set; } = true;
  }

  public sealed class CanvasRenderer : Component {
    float _alpha = 1f;
    public void SetAlpha(float alpha) { _alpha = alpha; }
  }

  /// <summary>Emits nothing: it is alive while playing.</summary>
  public sealed class ParticleSystem : Component {
    bool _playing;
    public Color startColor { get; set; } = Color.white;
    public float startDelay { get; set; }
    public float duration { get; set; } = 5f;
    public void Play() { _playing = true; }
    public void Stop() { _playing = false; }
    public bool IsAlive() { return _playing; }
  }

  public struct AnimatorStateInfo {
    readonly string _name;
    internal AnimatorStateInfo(string name) { _name = name; }
    public bool IsName(string name) { return _name == name; }
  }

  /// <summary>Keeps its parameters; there is no state machine (the current state has no name).</summary>
  public sealed class Animator : Behaviour {
    readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

    public void SetBool(string name, bool value) { _parameters[name] = value; }
    public bool GetBool(string name) { return _parameters.TryGetValue(name, out var v) && v is bool b && b; }
    public void SetInteger(string name, int value) { _parameters[name] = value; }
    public void SetTrigger(string name) { _parameters[name] = true; }
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(""); }
  }

  public class AnimationClip : Object {
    public float length { get { return 0f; } }
    public void SampleAnimation(GameObject go, float time) { }
  }

  /// <summary>Holds its clips; a clip plays nothing and has no length, so it is done as soon as it is played.</summary>
  public sealed class Animation : Behaviour {
    readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();

    public AnimationClip clip { get; set; }
    public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }
    public bool Play() { return clip != null; }
    public bool Play(string animation) { return _clips.ContainsKey(animation); }
    public AnimationState PlayQueued(string animation) { return _clips.ContainsKey(animation) ? new AnimationState() : null; }
    public bool IsPlaying(string name) { return false; }
    public void Stop() { }
    public void Stop(string name) { }
    public void Rewind() { }
  }

  public sealed class AnimationState {
  }

  public class AudioClip : Object {
    public float length { get { return 0f; } }
  }

  /// <summary>Plays nothing: a clip counts as playing for its length (no length here) or, looped, until Stop.</summary>
  public sealed class AudioSource : Behaviour {
    bool _playing;
    float _startedAt;
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get { return _playing && (loop || Time.time < _startedAt + (clip == null ? 0f : clip.length)); } }
    public void Play() { _playing = true; _startedAt = Time.time; }
    public void Stop() { _playing = false; }
  }
}
