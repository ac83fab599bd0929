using UnityEngine;

/// <summary>
/// What a scrolling text is shown with: its colours, fade time, scroll distance, offset and state.
/// </summary>
public interface IScrollingMessageData
{
  bool ShowClock { get; }

  Color StartColor { get; }

  Color EndColor { get; }

  float Time { get; }

  float ScrollDistance { get; }

  IScrollingMessageStateProvider State { get; }

  Vector2 FixOffset { get; }
}
