/*
 * Immutable IMessage describing one scrolling text: a state provider holding its cell, start and
 * end colours, scroll distance, duration, a fixed offset and whether a clock is shown. The long
 * constructor takes every value; the short one builds the state provider from a text and a cell
 * and fades the colour to transparent.
 */
using UnityEngine;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class ShowScrollingMessageMessage : IMessage, IScrollingMessageData
{
    private const float StandardScrollDistance = 1.8f;
    private const float StandardFadingTime = 3f;
    private static readonly Vector2 StandardFixOffset = new Vector2(0f, 0f);

    public bool ShowClock
    {
        get { return _showClock; }
    }

    public Color StartColor
    {
        get { return _startColor; }
    }

    public Color EndColor
    {
        get { return _endColor; }
    }

    public float Time
    {
        get { return _time; }
    }

    public float ScrollDistance
    {
        get { return _scrollDistance; }
    }

    public IScrollingMessageStateProvider State
    {
        get { return _state; }
    }

    public object Sender
    {
        get { return _sender; }
    }

    public Vector2 FixOffset
    {
        get { return _fixOffset; }
    }

    private readonly Color _startColor;
    private readonly Color _endColor;
    private readonly float _time;
    private readonly float _scrollDistance;
    private readonly IScrollingMessageStateProvider _state;
    private readonly object _sender;
    private readonly Vector2 _fixOffset;
    private bool _showClock;

    public ShowScrollingMessageMessage(object sender, IScrollingMessageStateProvider state, Color startColor, Color endColor, float scrollDistance, float time, Vector2 fixOffset, bool showClock = true)
    {
        _state = state;
        _time = time;
        //if its zero, we have to use the default value, because they are whitelisted as the only way to say his is set optional
        if (fixOffset != default(Vector2))
        {
            _fixOffset = fixOffset;
        }
        else
        {
            _fixOffset = StandardFixOffset;
        }
        _sender = sender;
        _startColor = startColor;
        _endColor = endColor;
        _scrollDistance = scrollDistance;
        _showClock = showClock;
    }

    /// <summary>
    /// Example: red gives an end colour of red with alpha 0. The defaults are 1.8 for scroll
    /// distance and 3 for the fade time, which becomes Time, and the clock is off, unlike the long
    /// constructor's default of on.
    /// </summary>
    public ShowScrollingMessageMessage(object sender, string text, Color color, Cell cell,
        Vector2 fixedOffset = default(Vector2),
        float scrollDistance = StandardScrollDistance, float fadeTime = StandardFadingTime)
        : this(sender, new ScrollingMessageStateProvider(text, cell), color, new Color(color.r, color.g, color.b, 0f),
            scrollDistance, fadeTime, fixedOffset, false)
    {
    }
}
