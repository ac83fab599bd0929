using System;
using GalsaNia.Core.Game;
using UnityEngine;

/// <summary>
/// The live state of a scrolling text: what it shows, where it stands, and the Kill event that
/// removes it.
/// </summary>
public interface IScrollingMessageStateProvider
{
    event EventHandler Kill;

    string Text { get; }

    Cell Cell { get; }

    Vector3 WorldPosition { get; }
}
