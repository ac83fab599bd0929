/*
 * Shows a floating text label for a scrolling message. Init copies colours, timing and offsets
 * from the message data, places the label at the state's world position, and listens for Kill and
 * for game termination. Each frame Update resolves the text through localization again, raises the
 * label, fades its colour, and destroys the object once the fade time has passed. Init must run
 * before the first Update, because Update reads the state that Init stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Services;

public class ScrollingTextBehavior : MonoBehaviour
{
    const float NonFadingTime = 0.5f;
    /// <summary>
    /// With NonFadingTime at 0.5 these are 2 and -1. The colour input 2*pos - 1 therefore stays
    /// clamped at zero through the first half of the fade and reaches 1 at its end.
    /// </summary>
    const float MNonFading = 1.0f / NonFadingTime;
    const float CNonFading = -MNonFading / 2.0f;

    public Image Clock;
    public Text Text;

    private Color _color;
    private Color _targetColor;
    private float _fadeTime;
    private float _scrollingDistance;
    private IScrollingMessageStateProvider _state;
    private float _startTime;
    private float _scrollOffset;
    private Vector2 _fixOffset;
    /// <summary>
    /// Shared by all instances, and the lookup is retried while the service is missing.
    /// </summary>
    static ILocalization _localization;

    private MessageSubscriptionToken _messageToken;

    #region API methods

    public void Init(IScrollingMessageData data)
    {
        _color = data.StartColor;
        _targetColor = data.EndColor;
        _fadeTime = data.Time;
        _scrollingDistance = data.ScrollDistance;
        _state = data.State;
        _fixOffset = data.FixOffset;
        _state.Kill += OnKill;
        Text.color = _color;
        Text.text = GetText(_state.Text);
        transform.position = _state.WorldPosition;
        if (Clock != null)
        {
            Clock.gameObject.SetActive(data.ShowClock);
        }
        _messageToken = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<TerminateGameMessage>(OnTerminateGame);
    }

    string GetText(string text)
    {
        if (_localization == null)
        {
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
        }

        // Without a localization service or a matching key, the key itself is shown.
        if (_localization == null || !_localization.HasKey(text))
        {
            return text;
        }
        else
        {
            return _localization.GetString(text);
        }
    }

    #endregion
    #region Event handling

    void OnKill(object sender, EventArgs e)
    {
        Destroy();
    }

    #endregion
    #region Unity event handling

    public void Awake()
    {
        // Timing counts from the moment the component is created, not from Init.
        _startTime = Time.time;
    }

    public void Update()
    {
        Text.text = GetText(_state.Text);
        // With no fade time the label only follows its state, and it is then removed only by Kill
        // or by game termination.
        if (_fadeTime <= 0)
        {
            transform.position = _state.WorldPosition;
        }
        else
        {
            // Example: pos 0.75 gives a colour input of 0.5, a blend of sin(pi/4) ≈ 0.71, and a
            // rise of about 0.92 times the scroll distance.
            var pos = (Time.time - _startTime) / _fadeTime;
            var correctpos = Math.Max(0f, pos * MNonFading + CNonFading);
            Text.color = Color.Lerp(_color, _targetColor, (float)Math.Sin(correctpos * Math.PI / 2));
            _scrollOffset = (float)(_scrollingDistance * Math.Sin(pos * Math.PI / 2));
            transform.position = _state.WorldPosition + new Vector3(0, _scrollOffset);
            if (Time.time > _startTime + _fadeTime)
            {
                Destroy();
            }
        }
    }

    public void OnDestroy()
    {
		var msgBus = ServiceLocator.Instance.GetService<IMessageBus>();

		msgBus.Unsubscribe(_messageToken);
		_messageToken = null;
    }

    void OnTerminateGame(TerminateGameMessage message)
    {
        Destroy();
    }

    #endregion

    private void Destroy()
    {
        if (transform != null)
        {
            transform.SetParent(null);
            GameObject.Destroy(gameObject);
        }
    }

    protected Vector2 GetScreenSpaceOffset()
    {
        return new Vector2(_fixOffset.x, _fixOffset.y + _scrollOffset);
    }
}
