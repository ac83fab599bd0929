// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Text;

namespace UnityEngine {
  /// <summary>A text file from the resources folder.</summary>
  public class TextAsset : Object {
    readonly byte[] _bytes;

    public TextAsset() : this(new byte[0]) { }
    public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
    internal TextAsset(byte[] bytes) { _bytes = bytes; }

    public byte[] bytes { get { return _bytes; } }
    /// <summary>The file decoded as UTF-8, without a byte order mark.</summary>
    public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }
    public override string ToString() { return text; }
  }

  public class Texture : Object {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
  }

  public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }

  /// <summary>A picture of the given size; its pixels are kept, nothing is drawn.</summary>
  public class Texture2D : Texture {
    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
      this.width = width; this.height = height;
    }

    Color[] _pixels;
    byte[] _image;

    Color[] Pixels { get { return _pixels ?? (_pixels = new Color[Math.Max(0, width * height)]); } }

    public Color GetPixel(int x, int y) {
      if (width == 0 || height == 0) return Color.clear;
      return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
    }

    /// <summary>Reads from the active render target: there is none, so the pixels become clear.</summary>
    public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { _pixels = null; }

    /// <summary>Keeps the image file; a PNG's size is read from its header (its pixels are not decoded).</summary>
    public bool LoadImage(byte[] data) {
      if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
      _image = data;
      width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
      height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
      _pixels = null;
      return true;
    }

    /// <summary>The loaded PNG file, if any (pixels are not encoded).</summary>
    public byte[] EncodeToPNG() { return _image ?? new byte[0]; }
  }

  public enum SpritePackingMode { Tight = 0, Rectangle = 1 }

  /// <summary>A part of a texture to draw (never packed into an atlas).</summary>
  public class Sprite : Object {
    public bool packed { get { return false; } }
    public SpritePackingMode packingMode { get { return SpritePackingMode.Rectangle; } }
    public Rect textureRect { get { return rect; } }
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public float pixelsPerUnit { get; private set; } = 100f;
    public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
      return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }
  }

  public class Material : Object {
  }

  /// <summary>Vertices and triangles are kept; bounds are computed from the vertices.</summary>
  public class Mesh : Object {
    public Vector3[] vertices { get; set; } = new Vector3[0];
    public Vector2[] uv { get; set; } = new Vector2[0];
    public Vector2[] uv2 { get; set; } = new Vector2[0];
    public int[] triangles { get; set; } = new int[0];
    public Bounds bounds { get; set; }

    public void RecalculateBounds() {
      if (vertices.Length == 0) { bounds = new Bounds(); return; }
      var b = new Bounds(vertices[0], Vector3.zero);
      foreach (var v in vertices) b.Encapsulate(v);
      bounds = b;
    }
  }

  public enum RenderTextureFormat { ARGB32 = 0 }
  public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

  public class RenderTexture : Texture {
    public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    public static RenderTexture active { get; set; }
    public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) {
      return new RenderTexture(width, height, depthBuffer);
    }
    public static void ReleaseTemporary(RenderTexture temp) { }
  }

  /// <summary>Draws nothing.</summary>
  public static class Graphics {
    public static void Blit(Texture source, RenderTexture dest) { }
  }

  /// <summary>Asset bundles are engine builds that the stand-in cannot read: loading one gives null.</summary>
  public class AssetBundle : Object {
    public static AssetBundle LoadFromMemory(byte[] binary) { return null; }
    public Object[] LoadAllAssets(Type type) { return new Object[0]; }
    public void Unload(bool unloadAllLoadedObjects) { }
  }
}
