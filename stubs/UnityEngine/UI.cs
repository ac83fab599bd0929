// Stand-in for the Unity engine's UI (UnityEngine.UI): not the engine, only what the game's files call.
// The components hold their values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

  /// <summary>A drawn UI element: colour and material are kept.</summary>
  public abstract class Graphic : UIBehaviour {
    public virtual Color color { get; set; } = Color.white;
    public virtual Material material { get; set; }
    public RectTransform rectTransform { get { return (RectTransform)transform; } }
    public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
    public virtual void SetNativeSize() { }
  }

  public abstract class MaskableGraphic : Graphic {
  }

  /// <summary>A label. Its preferred size is an estimate from the text and font size (no font is measured).</summary>
  public class Text : MaskableGraphic {
    public virtual string text { get; set; } = "";
    public int fontSize { get; set; } = 14;
    public TextAnchor alignment { get; set; }

    public virtual float preferredWidth {
      get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
    }
    public virtual float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize * 1.15f; } }
  }

  /// <summary>A picture: its sprite and fill are kept.</summary>
  public class Image : MaskableGraphic {
    public enum Type { Simple, Sliced, Tiled, Filled }

    public Sprite sprite { get; set; }
    public Type type { get; set; }
    public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    float _fillAmount = 1f;
    public bool preserveAspect { get; set; }

    public float preferredWidth { get { return sprite == null ? 0f : sprite.rect.width; } }
    public float preferredHeight { get { return sprite == null ? 0f : sprite.rect.height; } }

    public override void SetNativeSize() {
      if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
    }
  }

  /// <summary>A UI element the user can operate when interactable.</summary>
  public class Selectable : UIBehaviour {
    public bool interactable { get; set; } = true;

    /// <summary>Makes this the event system's selected object.</summary>
    public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }

    public bool IsInteractable() {
      return interactable && GetComponentsInParent<CanvasGroup>().All(g => g.interactable);
    }
  }

  /// <summary>A button: a click or a submit, when active and interactable, invokes onClick.</summary>
  public class Button : Selectable, IPointerClickHandler, ISubmitHandler {
    public class ButtonClickedEvent : UnityEvent { }

    public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

    public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
    public virtual void OnSubmit(BaseEventData eventData) { Press(); }

    void Press() { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
  }

  /// <summary>An on/off switch; in a group, switching one on switches the others off.</summary>
  public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler {
    public class ToggleEvent : UnityEvent<bool> { }

    bool _isOn;
    ToggleGroup _group;

    public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

    public bool isOn {
      get { return _isOn; }
      set {
        if (_isOn == value) return;
        _isOn = value;
        if (_isOn && _group != null) _group.NotifyToggleOn(this);
        onValueChanged.Invoke(_isOn);
      }
    }

    public ToggleGroup group {
      get { return _group; }
      set {
        _group = value;
        if (_group != null && _isOn) _group.NotifyToggleOn(this);
      }
    }

    public virtual void OnPointerClick(PointerEventData eventData) { Flip(); }
    public virtual void OnSubmit(BaseEventData eventData) { Flip(); }

    void Flip() {
      if (!isActiveAndEnabled || !IsInteractable()) return;
      if (_isOn && _group != null && !_group.allowSwitchOff && _group.Toggles.Count(t => t.isOn) <= 1) return;
      isOn = !isOn;
    }
  }

  /// <summary>Its toggles are the active, enabled toggles whose group it is.</summary>
  public class ToggleGroup : UIBehaviour {
    internal IEnumerable<Toggle> Toggles { get { return FindObjectsOfType<Toggle>().Where(t => t.group == this); } }

    public bool allowSwitchOff { get; set; }

    public void NotifyToggleOn(Toggle toggle) {
      foreach (var t in Toggles.ToList()) if (t != toggle) t.isOn = false;
    }

    public void SetAllTogglesOff() {
      bool oldAllow = allowSwitchOff;
      allowSwitchOff = true;
      foreach (var t in Toggles.ToList()) t.isOn = false;
      allowSwitchOff = oldAllow;
    }

    public bool AnyTogglesOn() { return Toggles.Any(t => t.isOn); }

    public IEnumerable<Toggle> ActiveToggles() { return Toggles.Where(t => t.isOn); }
  }

  /// <summary>A text entry field: holds its text and placeholder.</summary>
  public class InputField : Selectable {
    public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

    public string text { get; set; } = "";
    public Graphic placeholder { get; set; }
    /// <summary>Kept; typed characters are not checked (there is no typing).</summary>
    public CharacterValidation characterValidation { get; set; }
  }

  /// <summary>A value between minValue and maxValue (whole numbers if set); a change raises onValueChanged.</summary>
  public class Slider : Selectable {
    public class SliderEvent : UnityEvent<float> { }

    float _value, _min, _max = 1f;

    public SliderEvent onValueChanged { get; set; } = new SliderEvent();
    public bool wholeNumbers { get; set; }
    public float minValue { get { return _min; } set { _min = value; this.value = _value; } }
    public float maxValue { get { return _max; } set { _max = value; this.value = _value; } }

    public float value {
      get { return _value; }
      set {
        var v = Mathf.Clamp(value, _min, _max);
        if (wholeNumbers) v = Mathf.Round(v);
        if (v == _value) return;
        _value = v;
        onValueChanged.Invoke(v);
      }
    }
  }

  public class Scrollbar : Selectable {
    public class ScrollEvent : UnityEvent<float> { }

    float _value;

    public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
    public float size { get; set; } = 0.2f;

    public float value {
      get { return _value; }
      set {
        var v = Mathf.Clamp01(value);
        if (v == _value) return;
        _value = v;
        onValueChanged.Invoke(v);
      }
    }
  }

  /// <summary>A scrolled view: content, position and velocity are kept (nothing moves by itself).</summary>
  public class ScrollRect : UIBehaviour {
    public RectTransform content { get; set; }
    public Vector2 velocity { get; set; }
  }

  public class GraphicRaycaster : BaseRaycaster {
  }

  /// <summary>Lays out its children: nothing is drawn, so nothing is laid out.</summary>
  public abstract class LayoutGroup : UIBehaviour {
  }

  public class HorizontalLayoutGroup : LayoutGroup {
  }

  public class VerticalLayoutGroup : LayoutGroup {
  }

  public class GridLayoutGroup : LayoutGroup {
  }

  public class AspectRatioFitter : UIBehaviour {
    public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
    public AspectMode aspectMode { get; set; }
  }
}
