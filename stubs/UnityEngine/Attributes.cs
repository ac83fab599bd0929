// Stand-in for the Unity engine: not the engine, only what the game's files call.
using System;

namespace UnityEngine {
  /// <summary>Adding the component first adds the required ones (see GameObject.AddComponent).</summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public sealed class RequireComponent : Attribute {
    public Type m_Type0, m_Type1;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class HideInInspector : Attribute {
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class ExecuteInEditMode : Attribute {
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class RangeAttribute : Attribute {
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
  }
}
