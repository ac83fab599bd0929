using UnityEngine;

/// <summary>
/// One running copy of an animation set: advanced by time, it gives the sprite to show.
/// </summary>
public interface IAnimationSetInstance
{
  string ForceAnimation { get; set; }

  bool AnimationFinished { get; }

  bool LoopAnimation { set; }

  Sprite Sprite { get; }

  void Advance(float deltaTime);
}
