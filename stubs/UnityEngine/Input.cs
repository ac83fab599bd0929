// Stand-in for the Unity engine: not the engine, only what the game's files call.
// There is no screen and no pointer: the screen has a fixed size and input reports nothing pressed.
using System;

namespace UnityEngine {
  public enum KeyCode { None = 0 }

  public struct Touch {
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
  }

  /// <summary>Pointer and touch state: nothing is pressed; a test or the player program may set the values.</summary>
  public static class Input {
    public static Vector3 mousePosition { get; set; }
    public static Touch[] touches { get; set; } = new Touch[0];
    public static int touchCount { get { return touches.Length; } }
    public static Touch GetTouch(int index) { return touches[index]; }
    public static bool GetMouseButtonUp(int button) { return false; }
    public static float GetAxis(string axisName) { return 0f; }
  }

  public static class Screen {
    public static int width { get; set; } = 1024;
    public static int height { get; set; } = 768;
    public static float dpi { get; set; } = 96f;
  }

  public static class SystemInfo {
    /// <summary>Megabytes of memory the process may use.</summary>
    public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    public static int graphicsMemorySize { get { return 0; } }
  }

  public sealed class GUIStyleState {
    public Color textColor { get; set; }
  }

  public sealed class GUIStyle {
    public TextAnchor alignment { get; set; }
    public int fontSize { get; set; }
    public GUIStyleState normal { get; set; } = new GUIStyleState();
  }

  /// <summary>Immediate-mode GUI: draws nothing.</summary>
  public static class GUI {
    public static void Label(Rect position, string text, GUIStyle style) { }
  }
}
