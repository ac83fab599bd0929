// Stand-in for the Unity engine's event system: not the engine, only what the game's files call.
// The interfaces are plain interfaces; PointerEventData holds the data of a pointer event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems {
  /// <summary>Base of the UI components.</summary>
  public abstract class UIBehaviour : MonoBehaviour {
  }

  public interface IEventSystemHandler { }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
  public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
  public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
  public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
  public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
  public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
  public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
  public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

  /// <summary>Sends an event to the handlers on a GameObject.</summary>
  public static class ExecuteEvents {
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }

    /// <summary>Calls the function on each active, enabled component of the target that handles T; false if none does.</summary>
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
      if (target == null || !target.activeInHierarchy) return false;
      var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
      foreach (var h in handlers) functor(h, eventData);
      return handlers.Count > 0;
    }
  }

  public class BaseEventData {
    public BaseEventData(EventSystem eventSystem) { }
  }

  /// <summary>Data of a pointer (mouse or touch) event.</summary>
  public class PointerEventData : BaseEventData {
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

    public Vector2 position { get; set; }
    public Vector2 pressPosition { get; set; }
    public bool dragging { get; set; }
    public Vector2 delta { get; set; }
    public GameObject pointerEnter { get; set; }
    public GameObject lastPress { get; set; }
    public GameObject pointerDrag { get; set; }
  }

  /// <summary>Finds what a pointer hits; the stand-in has no pointer, so it only holds its priorities.</summary>
  public abstract class BaseRaycaster : UIBehaviour {
    public virtual int sortOrderPriority { get { return int.MinValue; } }
    public virtual int renderOrderPriority { get { return int.MinValue; } }
  }

  /// <summary>The UI's event system: holds the selected object.</summary>
  public class EventSystem : UIBehaviour {
    public static EventSystem current { get; set; }
    public int pixelDragThreshold { get; set; } = 10;
    public GameObject currentSelectedGameObject { get; private set; }
    public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
  }
}
