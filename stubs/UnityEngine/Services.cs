// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
  public enum LogType { Error, Assert, Warning, Log, Exception }

  /// <summary>Log output to the console.</summary>
  public static class Debug {
    public static bool isDebugBuild { get { return false; } }

    public static void Log(object message) { Console.WriteLine(message); }
    public static void Log(object message, Object context) { Log(message); }
    public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    public static void LogWarning(object message, Object context) { LogWarning(message); }
    public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    public static void LogError(object message, Object context) { LogError(message); }
    public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    public static void LogException(Exception exception, Object context) { LogException(exception); }

    /// <summary>Draws nothing (no rendering).</summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
  }

  /// <summary>
  /// Player preferences, kept in the JSON file PlayerPrefs.json in <see cref="Folder"/>: the folder named by the
  /// environment variable UNITY_DATA_DIR, else the working directory; read again when that folder changes. Each
  /// change is written at once.
  /// </summary>
  public static class PlayerPrefs {
    static Dictionary<string, object> _values;
    static string _loadedFrom;

    public static string Folder {
      get {
        var dir = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
        return string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : dir;
      }
    }

    static string FilePath { get { return Path.Combine(Folder, "PlayerPrefs.json"); } }

    static Dictionary<string, object> Values {
      get {
        if (_values != null && _loadedFrom == FilePath) return _values;
        _loadedFrom = FilePath;
        _values = new Dictionary<string, object>();
        if (File.Exists(FilePath))
          foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
            _values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
              : p.Value.TryGetInt32(out int i) ? i : (object)p.Value.GetSingle();
        return _values;
      }
    }

    public static bool HasKey(string key) { return Values.ContainsKey(key); }
    public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

    public static void SetInt(string key, int value) { Values[key] = value; Save(); }
    public static void SetString(string key, string value) { Values[key] = value; Save(); }

    public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
    public static string GetString(string key, string defaultValue = "") {
      return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    public static void Save() {
      if (_values == null) return;
      Directory.CreateDirectory(Folder);
      File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
    }
  }

  /// <summary>
  /// Loads assets from the resources folder <see cref="Folder"/>: the folder named by the environment variable
  /// UNITY_RESOURCES_DIR, else a folder "Resources" beside the running program; settable. Text files (any extension,
  /// addressed without it as in Unity) load as <see cref="TextAsset"/>; art, prefabs and whatever is missing load as null.
  /// </summary>
  public static class Resources {
    static string _folder;

    public static string Folder {
      get {
        if (_folder != null) return _folder;
        var dir = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
        return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
      }
      set { _folder = value; }
    }

    public static Object Load(string path) { return Load(path, typeof(Object)); }
    public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

    /// <summary>An audio file gives an AudioClip (that plays nothing), any other file a TextAsset.</summary>
    public static Object Load(string path, Type systemTypeInstance) {
      var file = FindFile(path);
      if (file == null) return null;
      var audio = Array.IndexOf(new[] { ".wav", ".ogg", ".mp3", ".aif", ".aiff" }, Path.GetExtension(file).ToLowerInvariant()) >= 0;
      var asset = audio ? new AudioClip() : (Object)new TextAsset(File.ReadAllBytes(file));
      if (!systemTypeInstance.IsInstanceOfType(asset)) return null;
      asset.name = Path.GetFileNameWithoutExtension(file);
      return asset;
    }

    static string FindFile(string path) {
      var full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
      var dir = Path.GetDirectoryName(full);
      if (!Directory.Exists(dir)) return null;
      foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
        if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta")) return f;
      return File.Exists(full) ? full : null;
    }

    /// <summary>Loads at once; the request is done when returned.</summary>
    public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }
    public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Load<T>(path)); }

    public static void UnloadAsset(Object assetToUnload) { }
    public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
  }

  /// <summary>An operation that the stand-in finishes at once.</summary>
  public class AsyncOperation : YieldInstruction {
    public bool isDone { get { return true; } }
    public float progress { get { return 1f; } }
  }

  public class ResourceRequest : AsyncOperation {
    internal ResourceRequest(Object asset) { this.asset = asset; }
    public Object asset { get; }
  }
}
