/*
 * Base behaviour for popup notifications, driven by PopupManager. The manager sets Manager, calls
 * SetData (which hands typed data to a subclass's ProcessData), then AddButtons, then Open.
 * Closing, minimizing, or a CloseCurrentPopupMessage on the bus each deregister the buttons,
 * destroy their UI objects, and call Manager.CloseCurrentPopup so the next queued popup can show.
 * When an Animator is present, the "IsOpen" and "Minimize" bools drive transitions, and the
 * separate *AnimFinished handlers do the cleanup.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia;
using System.Linq;

/// <summary>
/// Non-generic variant whose ProcessData receives plain INotificationData.
/// </summary>
public abstract class AbstractNotification : AbstractNotification<INotificationData>
{
    protected AbstractNotification()
    {
    }
}

public abstract class AbstractNotification<T> : ViewModelBehavior, INotification where T : INotificationData
{
    public LayoutGroup ButtonGroup;
    public GameObject ButtonPrefab;

    protected NotificationDelegate _onClose;
    protected List<NotificationButton> _buttons;
    /// <summary>
    /// Held untyped so GetData can return it; cleared on the close paths that call
    /// OnCloseAnimFinished or OnCloseMessage.
    /// </summary>
    protected INotificationData _notificationData;
    public int NotificationId { get; set; }
    /// <summary>
    /// Makes Close run once; SetData resets it so a reused instance can close again.
    /// </summary>
    protected bool _closed;
    private bool isOpen;
    protected Animator _animator;

    public int Id { get; set; }
    protected bool IsOpen
    {
        get { return isOpen; }
        set
        {
            // Clears "Minimize" so that a popup reopened after minimizing plays its open state
            // rather than staying minimized.
            isOpen = value;
            if (_animator != null)
            {
                _animator.SetBool("Minimize", false);
                _animator.SetBool("IsOpen", value);
            }
        }
    }
    
    public virtual bool Minimizable { get { return _notificationData.Minimizeable; } }

    public PopupManager Manager { get; set; }

    public override void OnAwake()
    {
        base.OnAwake();            
        _buttons = new List<NotificationButton>();
        _closed = false;
        // Every instance that has run OnAwake reacts to this message, not only the one on screen.
        _bus.Subscribe<CloseCurrentPopupMessage>(OnCloseMessage);
        _animator = GetComponent<Animator>();
    }

    protected override void LateInit()
    {
        base.LateInit();
    }

    public void AddButtons(IEnumerable<NotificationButton> buttons)
    {
        if (buttons == null)
        {
            return;
        }

        // Keeps a list of the same button infos so the minimize and close paths can deregister
        // them later; a null argument leaves the previous list untouched.
        _buttons = buttons.ToList();
        foreach (var button in buttons)
        {
            AddButton(button);
        }
    }
    
    public virtual void OnMinimizeAnimFinished()
    {
        // The runtime type, buttons and data are packed into a ShowPopupMessage that PopupManager
        // keeps in its minimized queue; MaximizePopup later resends it, and AddButtons
        // re-registers these same button infos on new button objects.
        var type = GetType();
        var config = new NotificationConfig(type, _buttons, _notificationData);

        var newPopupMsg = new ShowPopupMessage(this, config);
        foreach (var b in _buttons)
        {
            b.Deregister();
        }
        _buttons = new List<NotificationButton>();
        ButtonGroup.transform.DestroyChildren();
        Manager.MinimizeCurrentPopup(newPopupMsg);
    }

    public void OnCloseAnimationFinished()
    {
        OnCloseAnimFinished();
    }
    public virtual void OnCloseAnimFinished()
    {
        foreach (var b in _buttons)
        {
            b.Deregister();
        }

        _buttons = new List<NotificationButton>();

        if (ButtonGroup != null)
        {
            ButtonGroup.transform.DestroyChildren();
        }

        // Unlike cleanUp, this path also drops the data, so GetData returns null afterwards.
        _notificationData = null;
        Manager.CloseCurrentPopup();
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
        IsOpen = true;            
    }

    public virtual void Minimize()
    {
        if (_animator != null)
        {
            _animator.SetBool("Minimize", true);
            _animator.SetBool("IsOpen", false);
        }
    }

    public virtual void Close()
    {
        if (_closed)
        {
            return;
        }
        // Set before the callback so a re-entrant Close from _onClose returns early.
        _closed = true;            

        if (_onClose != null)
        {
            _onClose(this);
        }
        InternalClose();
    }

    protected virtual void InternalClose()
    {
        foreach (var b in _buttons)
        {
            b.Deregister();
        }

        // Unity's bool conversion treats a destroyed Animator as absent. With an animator, cleanup
        // waits for OnCloseAnimFinished; without one, it happens at once.
        if (_animator)
        {
            IsOpen = false;
        }
        else
        {
            cleanUp();
        }
    }

    protected void cleanUp()
    {
        _buttons = new List<NotificationButton>();
        if (ButtonGroup != null)
        {
            ButtonGroup.transform.DestroyChildren();
        }
        Manager.CloseCurrentPopup();
    }

    public virtual void SetData(INotificationData data)
    {
        _notificationData = data;
        // The cast throws InvalidCastException when the data is not a T.
        ProcessData((T)data);
        var popupfunctions = GetComponent<BasicPopupFunctions>();
        if (popupfunctions != null)
        {
            popupfunctions.OnPopupDataUpdate(this);
        }
        _closed = false;
    }

    protected abstract void ProcessData(T data);

    public INotificationData GetData()
    {
        return _notificationData;
    }
    
    protected virtual void OnCloseMessage(CloseCurrentPopupMessage msg)
    {
        foreach (var b in _buttons)
        {
            b.Deregister();
        }

        _buttons = new List<NotificationButton>();

        if (ButtonGroup != null && ButtonGroup.transform != null)
        {
            ButtonGroup.transform.DestroyChildren();
        }

        _notificationData = null;
        Manager.CloseCurrentPopup();
    }

    protected virtual void AddButton(NotificationButton buttonInfo)
    {
        if (ButtonPrefab != null && ButtonGroup != null)
        {
            // Skipped silently when either the prefab or the group is unassigned. Only a prefab
            // with a Button component gets registered to the info.
            var buttonObject = Instantiate(ButtonPrefab);

            var button = buttonObject.GetComponent<Button>();
            if (button)
            {
                buttonInfo.Register(button);
                buttonInfo.Notification = this;
            }

            // Passing false keeps the prefab's local layout values under the layout group.
            buttonObject.transform.SetParent(ButtonGroup.transform, false);
            
            // Each new button becomes selected, so the last one added ends up with focus.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(buttonObject);
        }
    }

    protected void HideButtons()
    {
        ButtonGroup.gameObject.SetActive(false);
    }

    protected void ShowButtons()
    {
        ButtonGroup.gameObject.SetActive(true);
    }
}
