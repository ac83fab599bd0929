/*
 * Coordinates a drag or a click-to-place operation. It puts the sprite on the registered cursor
 * icon, saves the input manager's default mode and starts a DragDropDragMode or DragDropClickMode.
 * That mode later publishes a DragDropMessage and calls CancelInput to put the default mode back.
 * The static ItemBeingDragged is what UI drop targets read during a pointer drag; it is set when a
 * provider starts a drag and cleared in OnEndDrag. RegisterCursor must run before either start
 * method, because both use the cursor.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragDropManager
{
    /// <summary>
    /// Shared by every caller. It is null outside a drag started from a provider; DropHandler reads
    /// it on pointer enter and on drop.
    /// </summary>
    public static IDragObjectDataProvider ItemBeingDragged;

    private readonly IInputManager _inputManager;

    private readonly IMessageBus _messageBus;
    private IInputMode _defaultInputMode;
    private DragDropCursor _cursor;

    public DragDropManager(IInputManager inputManager, IMessageBus messageBus)
    {
        _inputManager = inputManager;
        _messageBus = messageBus;
    }

    public IInputManager InputManager
    {
        get { return _inputManager; }
    }

    /// <summary>
    /// When no control is given, a plain DragDropControle for the dragged object is used, which
    /// scrolls at the border and highlights every target module that accepts the object.
    /// </summary>
    public void DoDragDrop(object draggedObject,Sprite sprite,DragDropControle controle = null)
    {
        _cursor.DragDropIcon.sprite = sprite;
        if (controle == null)
        {
            controle = new DragDropControle(draggedObject);
        }
        // The default mode is saved here so CancelInput can restore it. DoClickClick saves it the
        // same way.
        _defaultInputMode = _inputManager.DefaultInputMode;
        _inputManager.StartInputMode(new DragDropDragMode(this, _messageBus, draggedObject,  _cursor.DragDropIcon, controle));
    }
    public void DoDragDrop(IDragObjectDataProvider data)
    {
        // A provider without a drag source starts nothing and leaves ItemBeingDragged unchanged.
        if(data.DragSource == null)
            return;
        ItemBeingDragged = data;
        DoDragDrop(data.DragSource, data.Sprite, data.DragControle);
    }

    public void DoClickClick(object draggedObject, string sprite, DragDropControle controle = null)
    {
        _cursor.gameObject.SetActive(true);
        if (controle == null)
        {
            controle = new DragDropControle(draggedObject);
        }
        _defaultInputMode = _inputManager.DefaultInputMode;
        _inputManager.StartInputMode(new DragDropClickMode(this, _messageBus, draggedObject, _cursor.DragDropIcon, controle));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
      
    }

    public void OnDrag(PointerEventData eventData)
    {
        ParkInputComponent.Instance.OnDrag(eventData);
    }

    /// <summary>
    /// Forwards to the park input first and then clears the shared item, so code that runs after
    /// this sees null.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        ParkInputComponent.Instance.OnEndDrag(eventData);
        ItemBeingDragged = null;
    }

    public void ResetCursor()
    {
        _cursor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both modes call this after stopping themselves, which restores the default mode saved when
    /// the operation started.
    /// </summary>
    public void CancelInput()
    {
        _inputManager.DefaultInputMode = _defaultInputMode; 
    }

    public void RegisterCursor(DragDropCursor dragDropCursor)
    {
        _cursor = dragDropCursor;
    }
}

/// <summary>
/// Published when a drag is released or a click places the object; DragTarget may be null when the
/// drag mode was never given a cell.
/// </summary>
public class DragDropMessage : MessageBase
{
    private readonly object _draggedObject;
    private readonly Cell _dragTarget;

    public DragDropMessage(object sender, object draggedObject, Cell dragTarget)
        : base(sender)
    {
        _draggedObject = draggedObject;
        _dragTarget = dragTarget;
    }

    public object DraggedObject { get { return _draggedObject; } }
    public Cell DragTarget { get { return _dragTarget; } }
}
