// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;
using System.Globalization;

namespace UnityEngine {
  public struct Vector2 : IEquatable<Vector2> {
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
    public static Vector2 up { get { return new Vector2(0f, 1f); } }
    public static Vector2 right { get { return new Vector2(1f, 0f); } }

    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
    public float sqrMagnitude { get { return x * x + y * y; } }
    public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

    public bool Equals(Vector2 other) { return x == other.x && y == other.y; }
    public override bool Equals(object other) { return other is Vector2 v && Equals(v); }
    public override int GetHashCode() { return HashCode.Combine(x, y); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
  }

  public struct Vector3 : IEquatable<Vector3> {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
    public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public bool Equals(Vector3 other) { return x == other.x && y == other.y && z == other.z; }
    public override bool Equals(object other) { return other is Vector3 v && Equals(v); }
    public override int GetHashCode() { return HashCode.Combine(x, y, z); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
  }

  public struct Quaternion : IEquatable<Quaternion> {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    /// <summary>Rotation by z, then x, then y degrees, as in Unity.</summary>
    public static Quaternion Euler(float x, float y, float z) {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }
    public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      var n = axis.normalized;
      double half = angle * Mathf.Deg2Rad / 2;
      float s = (float)Math.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Inverse(Quaternion q) {
      float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      return n == 0f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public Vector3 eulerAngles {
      get {
        // inverse of Euler (Y * X * Z): x from the rotated forward's pitch, y its yaw, z the roll
        float sinX = 2f * (w * x - y * z);
        float ex = Math.Abs(sinX) >= 1f ? Math.Sign(sinX) * 90f : (float)Math.Asin(sinX) * Mathf.Rad2Deg;
        float ey = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg;
        float ez = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg;
        return new Vector3(Mathf.Repeat(ex, 360f), Mathf.Repeat(ey, 360f), Mathf.Repeat(ez, 360f));
      }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2f * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }

    /// <summary>
    /// Takes the absolute dot product, so q and -q (the same rotation) compare equal here; Unity
    /// checks the signed dot product against the same threshold, so there they compare unequal.
    /// </summary>
    public static bool operator ==(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.999999f; }
    public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

    public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
    public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
    public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
  }

  public struct Color : IEquatable<Color> {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }

    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
    public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
    public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }

    public static Color Lerp(Color a, Color b, float t) {
      t = Mathf.Clamp01(t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
    /// <summary>
    /// Compares the four floats exactly; Unity's Color == compares them as a Vector4 with a small
    /// tolerance, so colours that differ only by rounding are equal there but not here.
    /// </summary>
    public static bool operator ==(Color a, Color b) { return a.Equals(b); }
    public static bool operator !=(Color a, Color b) { return !a.Equals(b); }

    public bool Equals(Color other) { return r == other.r && g == other.g && b == other.b && a == other.a; }
    public override bool Equals(object other) { return other is Color c && Equals(c); }
    public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
  }

  public static class ColorUtility {
    /// <summary>Parses "#RGB", "#RRGGBB", "#RRGGBBAA" (and a few colour names).</summary>
    public static bool TryParseHtmlString(string htmlString, out Color color) {
      color = Color.white;
      if (string.IsNullOrEmpty(htmlString)) return false;
      // Only these four names are known; Unity also accepts further colour names such as "red" or
      // "blue", which return false in this stub.
      switch (htmlString.ToLowerInvariant()) {
        case "white": color = Color.white; return true;
        case "black": color = Color.black; return true;
        case "yellow": color = Color.yellow; return true;
        case "magenta": color = Color.magenta; return true;
      }
      if (htmlString[0] != '#') return false;
      var hex = htmlString.Substring(1);
      if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
      if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
      if (hex.Length == 6) v = (v << 8) | 0xFF;
      color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
      return true;
    }
  }

  public struct Rect : IEquatable<Rect> {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
    public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
    public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
    public float xMin { get { return x; } }
    public float yMin { get { return y; } }
    public float xMax { get { return x + width; } }
    public float yMax { get { return y + height; } }

    public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
    public bool Contains(Vector3 point) { return Contains((Vector2)point); }

    public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
    public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
    public bool Equals(Rect o) { return x == o.x && y == o.y && width == o.width && height == o.height; }
    public override bool Equals(object other) { return other is Rect r && Equals(r); }
    public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
  }

  public struct Bounds : IEquatable<Bounds> {
    public Vector3 center { get; set; }
    public Vector3 extents { get; set; }

    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

    public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
    public Vector3 min { get { return center - extents; } }
    public Vector3 max { get { return center + extents; } }

    public bool Contains(Vector3 point) {
      Vector3 lo = min, hi = max;
      return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
    }

    public bool Intersects(Bounds b) {
      Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
      return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
    }

    /// <summary>Whether the ray (from its origin onwards) passes through the box (slab test).</summary>
    public bool IntersectRay(Ray ray) {
      float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
      float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
      float near = 0f, far = float.PositiveInfinity;
      for (int i = 0; i < 3; i++) {
        if (d[i] == 0f) {
          if (o[i] < lo[i] || o[i] > hi[i]) return false;
          continue;
        }
        float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
        near = Math.Max(near, Math.Min(t1, t2));
        far = Math.Min(far, Math.Max(t1, t2));
      }
      return near <= far;
    }

    public void Encapsulate(Vector3 point) {
      Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
      center = (lo + hi) * 0.5f;
      extents = (hi - lo) * 0.5f;
    }

    public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
    public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
    public bool Equals(Bounds o) { return center.Equals(o.center) && extents.Equals(o.extents); }
    public override bool Equals(object other) { return other is Bounds b && Equals(b); }
    public override int GetHashCode() { return HashCode.Combine(center, extents); }
  }

  public struct Ray {
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    public Vector3 origin { get; set; }
    public Vector3 direction { get; set; }
    public Vector3 GetPoint(float distance) { return origin + direction * distance; }
  }

  public struct Plane {
    public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
    public Vector3 normal { get; set; }
    public float distance { get; set; }

    /// <summary>Distance along the ray to the plane; false if parallel or behind the ray's origin.</summary>
    public bool Raycast(Ray ray, out float enter) {
      float a = Vector3.Dot(ray.direction, normal);
      float num = -Vector3.Dot(ray.origin, normal) - distance;
      if (Mathf.Approximately(a, 0f)) { enter = 0f; return false; }
      enter = num / a;
      return enter > 0f;
    }
  }

  public static class Mathf {
    public const float PI = (float)Math.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;
    public const float Epsilon = float.Epsilon;

    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int v) { return Math.Abs(v); }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }
    public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    public static float Floor(float f) { return (float)Math.Floor(f); }
    public static float Ceil(float f) { return (float)Math.Ceiling(f); }
    /// <summary>Rounds halves to even, as Unity does.</summary>
    public static float Round(float f) { return (float)Math.Round(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
    public static bool Approximately(float a, float b) {
      return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
    }
    public static float SmoothStep(float from, float to, float t) {
      t = Clamp01(t);
      t = -2f * t * t * t + 3f * t * t;
      return to * t + from * (1f - t);
    }
  }

  /// <summary>Random numbers: Range(int, int) excludes the maximum, Range(float, float) includes it.</summary>
  public static class Random {
    /// <summary>
    /// An unseeded System.Random, so each run gives a different sequence; Unity's Random can be
    /// reseeded with InitState, which this stub does not offer.
    /// </summary>
    static readonly System.Random _random = new System.Random();

    public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
    /// <summary>
    /// NextDouble stays below 1, so max is reached only through float rounding, while Unity's
    /// Range(float, float) can return max itself.
    /// </summary>
    public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
    /// <summary>
    /// This stays below 1, while Unity's Random.value can return 1.
    /// </summary>
    public static float value { get { return (float)_random.NextDouble(); } }
  }
}

namespace UnityEngine {
  /// <summary>A 4x4 matrix, row-major (m[row, column]), enough for the transforms the files use.</summary>
  public struct Matrix4x4 {
    /// <summary>
    /// Copies of a matrix share this array once it exists, so setting an element through one copy
    /// changes the others; Unity's Matrix4x4 holds its sixteen floats by value.
    /// </summary>
    float[] _m;

    float[] M { get { return _m ?? (_m = new float[16]); } }
    public float this[int row, int column] { get { return M[row * 4 + column]; } set { M[row * 4 + column] = value; } }

    public static Matrix4x4 identity { get { var m = new Matrix4x4(); for (int i = 0; i < 4; i++) m[i, i] = 1f; return m; } }

    public static Matrix4x4 Translate(Vector3 v) { var m = identity; m[0, 3] = v.x; m[1, 3] = v.y; m[2, 3] = v.z; return m; }
    public static Matrix4x4 Scale(Vector3 v) { var m = identity; m[0, 0] = v.x; m[1, 1] = v.y; m[2, 2] = v.z; return m; }
    public static Matrix4x4 Rotate(Quaternion q) {
      var m = identity;
      Vector3 x = q * Vector3.right, y = q * Vector3.up, z = q * Vector3.forward;
      m[0, 0] = x.x; m[1, 0] = x.y; m[2, 0] = x.z;
      m[0, 1] = y.x; m[1, 1] = y.y; m[2, 1] = y.z;
      m[0, 2] = z.x; m[1, 2] = z.y; m[2, 2] = z.z;
      return m;
    }

    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
      var m = new Matrix4x4();
      for (int r = 0; r < 4; r++)
        for (int c = 0; c < 4; c++)
          m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
      return m;
    }

    public Vector3 MultiplyPoint3x4(Vector3 p) {
      return new Vector3(
        this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
        this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
        this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3]);
    }
  }
}
