using UnityEngine;

/// <summary>
/// A sprite that SpriteRaycaster can hit: its box, its priority, its renderer and the pixel test.
/// </summary>
public interface ISpriteRaycasterTarget
{
  GameObject GameObject { get; }

  SpriteRaycasterTarget.Priority ClickPriority { get; }

  SpriteRenderer SpriteRenderer { get; }

  Bounds RaycasterBounds { get; }

  bool SpriteHit(Ray ray);
}
