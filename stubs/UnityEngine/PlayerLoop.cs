// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace UnityEngine {
  /// <summary>
  /// The engine's frame loop: the one entry the player program calls (the part a scene and the engine play in Unity).
  /// <code>
  ///   PlayerLoop.Load(typeof(Start));          // GameObject "Start" with that component: Awake, OnEnable, Start
  ///   while (!PlayerLoop.QuitRequested) PlayerLoop.Frame();   // or PlayerLoop.Run()
  ///   PlayerLoop.Quit();                       // OnApplicationQuit, then OnDisable/OnDestroy of every object
  /// </code>
  /// One frame: Start of new behaviours, Update, due Invokes and tweens, coroutines (null, WaitForSeconds, nested), LateUpdate,
  /// coroutines waiting for WaitForEndOfFrame, then the frame's Destroy calls. <see cref="Time"/> advances each frame.
  /// </summary>
  public static class PlayerLoop {
    internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
    internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
    static readonly List<(Object obj, float due)> Destroys = new List<(Object, float)>();
    static readonly Stopwatch Clock = Stopwatch.StartNew();
    static double _lastFrameAt;

    internal sealed class PendingInvoke {
      public MonoBehaviour Owner;
      public string Method;
      public float Due, Repeat;
    }

    /// <summary>True once Application.Quit was called.</summary>
    public static bool QuitRequested { get { return Application.QuitRequested; } }

    internal static float RealTime { get { return (float)Clock.Elapsed.TotalSeconds; } }

    /// <summary>Creates a GameObject holding a component of the given type and runs its Awake, OnEnable and Start.</summary>
    public static Component Load(Type componentType) {
      var go = new GameObject(componentType.Name);
      var c = go.AddComponent(componentType);
      StartNew();
      return c;
    }

    public static T Load<T>() where T : Component { return (T)Load(typeof(T)); }

    /// <summary>Runs one frame; the frame's time is the real time passed since the previous frame.</summary>
    public static void Frame() {
      double now = Clock.Elapsed.TotalSeconds;
      float delta = _lastFrameAt == 0 ? 0.02f : (float)Math.Min(now - _lastFrameAt, 1.0 / 3);
      Frame(delta);
    }

    /// <summary>Runs one frame of the given length in seconds.</summary>
    public static void Frame(float deltaTime) {
      _lastFrameAt = Clock.Elapsed.TotalSeconds;
      Time.Advance(deltaTime);
      StartNew();
      foreach (var mb in Running()) mb.SendEngineMessage("Update");
      RunInvokes();
      LeanTween.Step();
      foreach (var c in Coroutines.ToList()) if (!c.Done && c.Ready(false) && c.Owner) c.Step();
      foreach (var mb in Running()) mb.SendEngineMessage("LateUpdate");
      foreach (var c in Coroutines.ToList()) if (!c.Done && c.Ready(true) && c.Owner) c.Step();
      RunDestroys();
    }

    /// <summary>Runs frames until Application.Quit is called (or maxFrames have run), at Application.targetFrameRate
    /// (30 when unset), then quits.</summary>
    public static void Run(int maxFrames = -1) {
      for (int i = 0; !QuitRequested && (maxFrames < 0 || i < maxFrames); i++) {
        double start = Clock.Elapsed.TotalSeconds;
        Frame();
        double wait = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30) - (Clock.Elapsed.TotalSeconds - start);
        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
      }
      Quit();
    }

    /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause on every running behaviour.</summary>
    public static void Pause(bool paused) {
      foreach (var mb in Running()) {
        var m = MonoBehaviour.FindMethod(mb.GetType(), "OnApplicationPause", paused);
        if (m != null) MonoBehaviour.CallSafely(mb, m, m.GetParameters().Length == 0 ? null : new object[] { paused });
      }
    }

    /// <summary>Ends the game: OnApplicationQuit on every behaviour, then every object is destroyed (OnDisable, OnDestroy).</summary>
    public static void Quit() {
      Application.QuitRequested = true;
      foreach (var mb in MonoBehaviour.Live.ToList()) mb.SendEngineMessage("OnApplicationQuit");
      foreach (var go in GameObject.All.Where(g => g.transform.parent == null).ToList()) Object.DestroyNow(go);
      PlayerPrefs.Save();
    }

    static IEnumerable<MonoBehaviour> Running() {
      return MonoBehaviour.Live.ToList().Where(mb => mb.Started && mb && mb.isActiveAndEnabled);
    }

    /// <summary>Calls Start on woken, enabled behaviours that have not started yet.</summary>
    static void StartNew() {
      foreach (var mb in MonoBehaviour.Live.ToList().Where(mb => !mb.Started && mb && mb.isActiveAndEnabled)) {
        mb.Started = true;
        mb.SendEngineMessage("Start");
      }
    }

    static void RunInvokes() {
      foreach (var i in Invokes.ToList()) {
        if (!i.Owner) { Invokes.Remove(i); continue; }
        if (Time.time < i.Due || !Invokes.Contains(i)) continue;
        if (i.Repeat > 0) i.Due += i.Repeat; else Invokes.Remove(i);
        var m = MonoBehaviour.FindMethod(i.Owner.GetType(), i.Method, null);
        if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
        else MonoBehaviour.CallSafely(i.Owner, m, m.GetParameters().Length == 0 ? null : new object[] { null });
      }
    }

    internal static void QueueDestroy(Object obj, float delay) { Destroys.Add((obj, Time.time + delay)); }

    static void RunDestroys() {
      foreach (var d in Destroys.ToList()) {
        if (d.due > Time.time) continue;
        Destroys.Remove(d);
        Object.DestroyNow(d.obj);
      }
    }
  }

  /// <summary>Frame time, advanced by <see cref="PlayerLoop"/>.</summary>
  public static class Time {
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float smoothDeltaTime { get; private set; }
    public static int frameCount { get; private set; }
    public static float realtimeSinceStartup { get { return PlayerLoop.RealTime; } }

    internal static void Advance(float delta) {
      frameCount++;
      deltaTime = delta;
      smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
      time += deltaTime;
    }
  }

  public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

  public enum SystemLanguage {
    Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Finnish = 13, French = 14, German = 15, Greek = 16,
    Hungarian = 18, Italian = 21, Japanese = 22, Korean = 23, Norwegian = 25, Polish = 26, Portuguese = 27,
    Russian = 30, Spanish = 34, Swedish = 35, Turkish = 37, Unknown = 42
  }

  /// <summary>The running program: a desktop player, never the editor nor a mobile device.</summary>
  public static class Application {
    internal static bool QuitRequested;

    public static bool isEditor { get { return false; } }
    public static bool isMobilePlatform { get { return false; } }
    public static bool isWebPlayer { get { return false; } }
    public static bool isPlaying { get { return true; } }
    public static int targetFrameRate { get; set; } = -1;

    public static RuntimePlatform platform {
      get {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
        return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
      }
    }

    /// <summary>The language of the user's culture (English where it has no entry).</summary>
    public static SystemLanguage systemLanguage {
      get {
        var culture = CultureInfo.CurrentUICulture;
        while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture) culture = culture.Parent;
        return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.English;
      }
    }

    /// <summary>Folder for the game's own files: the folder of PlayerPrefs (see <see cref="PlayerPrefs.Folder"/>).</summary>
    public static string persistentDataPath { get { return PlayerPrefs.Folder; } }

    /// <summary>Opening a browser is not the stand-in's part: the address is logged.</summary>
    public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

    /// <summary>Asks the frame loop to end (<see cref="PlayerLoop.QuitRequested"/>).</summary>
    public static void Quit() { QuitRequested = true; }
  }
}
