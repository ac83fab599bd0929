using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar that fills Foreground to CurrentAmount / MaxAmount (kept within 0..1). MaxAmount starts at
/// 1, so a bar given only CurrentAmount reads it as a fraction.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public Image Foreground;
    public Text FillText;

    private float _maxAmount = 1f;
    private float _currentAmount;

    public float MaxAmount
    {
        get { return _maxAmount; }
        set
        {
            _maxAmount = value;
            Refresh();
        }
    }

    public float CurrentAmount
    {
        get { return _currentAmount; }
        set
        {
            _currentAmount = value;
            Refresh();
        }
    }

    /// <summary>
    /// Shown in FillText, when there is one.
    /// </summary>
    public string ProgressLabel
    {
        get { return FillText != null ? FillText.text : null; }
        set
        {
            if (FillText != null)
            {
                FillText.text = value;
            }
        }
    }

    private void Refresh()
    {
        if (Foreground != null)
        {
            // An empty maximum shows an empty bar.
            Foreground.fillAmount = _maxAmount > 0 ? Mathf.Clamp01(_currentAmount / _maxAmount) : 0f;
        }
    }
}
