using GalsaNia.Core.Game.Entities;

/// <summary>
/// The entity a SetAnimator shows, and its state flags.
/// </summary>
public interface ISetAnimatorEntityBinding
{
  GameEntity Entity { get; }

  bool HasStateFlag(string stateFlag);
}
