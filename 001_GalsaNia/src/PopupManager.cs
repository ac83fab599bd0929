/*
 * Queues and shows one popup at a time. ShowPopupMessages from the bus are deduplicated against
 * the active popup and queued. The highest-priority eligible entry is built by reusing a child
 * object named after the popup type, or by loading that prefab from Resources. Closing deactivates
 * the active popup, publishes PopupClosedMessage and shows the next entry. Minimizing moves a
 * popup's reopen message into a separate FIFO queue, whose size the inbox button shows. An error
 * notification clears the queue and destroys all popup instances.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Helper;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    public Image ModalOverlay;

    private IMessageBus _messageBus;
    private List<ShowPopupMessage> _popupQueue;
    private List<ShowPopupMessage> _minimizedQueue;
    private GameObject _activePopup;
    private Type _activePopupType;

    private IInstanceManager _instanceManager;

    public Button ButtonPopupInbox;
    private void Awake()
    {
        // Removes any popup objects already under this transform, so every instance is created
        // through LoadPopup and named after its type.
        transform.DestroyChildren();
        var sl = ServiceLocator.Instance;
        _messageBus = sl.GetService<IMessageBus>();
        _messageBus.Subscribe<ShowPopupMessage>(ShowPopup);

        _instanceManager = sl.GetService<IInstanceManager>();

        _popupQueue = new List<ShowPopupMessage>();
        _minimizedQueue = new List<ShowPopupMessage>();
    }

    public void MaximizePopup()
    {
        // FIFO: the earliest minimized popup reopens first and goes back through ShowPopup, so it
        // can wait behind an active popup.
        if (_minimizedQueue.Count > 0)
        {
            var item = _minimizedQueue.ElementAt(0);
            _minimizedQueue.RemoveAt(0);
            ShowPopup(item);
        }

        RefreshInbox();
    }

    public void MinimizeCurrentPopup(ShowPopupMessage reopenMessage)
    {
        // The reopen message is kept only while a popup is active; the close below runs in either
        // case.
        if (_activePopup)
        {
            _minimizedQueue.Add(reopenMessage);
        }        
        RefreshInbox();
        CloseCurrentPopup();        
    }

    private void RefreshInbox()
    {
        if (ButtonPopupInbox != null)
        {            
            // Example: with two minimized popups, the button is visible and its label reads "2";
            // with none, it is hidden.
            ButtonPopupInbox.gameObject.SetActive(_minimizedQueue.Count > 0);
            var text = ButtonPopupInbox.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = _minimizedQueue.Count.ToString();
            }
        }
    }
    public enum NotificationCloseType
    {
        close,
        minimize
    }

    public void CloseCurrentPopup()
    {
        if (_activePopup != null)
        {            
            _activePopup.SetActive(false);
            _messageBus.Publish(new PopupClosedMessage(this, _activePopupType));
        }

        // Cleared before showNextFromQueue so InitializePopup can set them for the next popup.
        _activePopup = null;
        _activePopupType = null;
        HideOverlay();

        showNextFromQueue();
    }

    public bool HasNext()
    {
        return _popupQueue.Count > 0;
    }

    private void ClearCurrentQueue()
    {
        transform.DestroyChildren();
        _popupQueue.Clear();
        _activePopup = null;
        _activePopupType = null;        
        HideOverlay();
    }

    private void ShowPopup(ShowPopupMessage message)
    {
        // Error data wipes the queue and destroys every popup object, including the active one, so
        // the error is shown immediately.
        if (message.Data is ErrorNotificationData)
        {
            ClearCurrentQueue();
        }

        // If popup is currently open or was already added to the queue, do not process further.
        if (!CheckIfPopupIsOpen(message))
        {
            _popupQueue.Add(message);
            // Only show popup directly if no other popup is active. Otherwise, we wait until the current popup is closed.
            if (_activePopup == null)
            {
                showNextFromQueue();
            }
        }
    }

    private bool CheckIfPopupIsOpen(ShowPopupMessage message)
    {
        // With no active popup, every message is queued, even one equal to a queued entry.
        if (_activePopup == null)
        {
            return false;
        }

        var isOpen = false;
        var data = _activePopup.GetComponent<INotification>().GetData();

        // When title and content are set, a match needs the same popup type, title, content and
        // priority; otherwise the data object itself must be the same reference.
        if (message.Data.Title != null && message.Data.Content != null)
        {            
            isOpen = _activePopupType == message.PopupType && data.Title == message.Data.Title && data.Content == message.Data.Content && data.Priority == message.Data.Priority;
        }
        else
        {            
            isOpen = data == message.Data;
        }

        if (isOpen)
        {
            return true;
        }

        foreach (var i in _popupQueue)
        {
            var dataEquals = true;
            // isOpen is reassigned on every pass, so the returned value reflects the last queued
            // message compared; with an empty queue it stays false.
            if (!isOpen)
            {
                if (message.Data.Title != null || message.Data.Content != null)
                {
                    dataEquals = i.PopupType == message.PopupType && i.Data.Title == message.Data.Title && i.Data.Content == message.Data.Content && i.Data.Priority == message.Data.Priority;
                }
                else
                {
                    dataEquals = i.Data == message.Data;
                }
            }

            isOpen = dataEquals;
        }

        return isOpen;
    }

    private void showNextFromQueue()
    {
        if (_popupQueue.Count > 0)
        {
            // Descending priority: entries with priorities 1, 5 and 3 are ordered 5, 3, 1.
            // List.Sort is not stable, so the order of equal priorities is not guaranteed.
            _popupQueue.Sort(SortByPriority);
            ShowPopupMessage item = null;
            // In a park that is not the player's own, only messages flagged ShowInForeignPark are
            // eligible; if none is, nothing is shown and the queue stays as it is.
            if (!_instanceManager.Current.IsOwn)
            {
                item = _popupQueue.FirstOrDefault(p => p.Data.ShowInForeignPark);
            }
            else
            {
                item = _popupQueue.First();
            }

            if (item != null)
            {
                BuildFrontendPopup(item.PopupType, item.Buttons, item.Data);
                // Removed only after a successful build, so the entry is still queued if LoadPopup
                // throws.
                _popupQueue.Remove(item);
            }
        }
    }

    private int SortByPriority(ShowPopupMessage a, ShowPopupMessage b)
    {
        // Comparing b to a instead of a to b gives descending order.
        return b.Data.Priority.CompareTo(a.Data.Priority);
    }

    public void BuildFrontendPopup(Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
    {        
        var found = false;
        
        foreach (Transform child in transform)        
        {
            var x = child.GetComponents<ViewModelBehavior>();
            foreach (var mm in x)
            {
                // mm.name is the GameObject's name, which LoadPopup sets to the type name, so an
                // existing instance is found and reused.
                if (mm != null && mm.name == type.Name)
                {
                    InitializePopup(mm, type, buttons, data);
                    found = true;
                    break;
                }
            }

            if (found)
            {
                break;
            }
        }
        
        if (!found)            
        {
            var popup = LoadPopup(type.Name);
            // GetComponent(type) fetches the concrete notification component from the new
            // instance.
            InitializePopup(popup.GetComponent(type), type, buttons, data);
        }
    }

    private void InitializePopup(Component mm, Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
    {
        var n = (INotification)mm;
        // Manager is set first because the notification's close paths call back into it.
        n.Manager = this;
        n.SetData(data);
        n.AddButtons(buttons);
        // Set before Open and ShowOverlay; ShowOverlay shows the overlay only when _activePopup is
        // set.
        _activePopup = mm.gameObject;
        _activePopupType = type;
        n.Open();
        ShowOverlay();
        _messageBus.Publish(new PopupOpenedMessage(this, this._activePopupType));
    }    

    private GameObject LoadPopup(string name)
    {
        var prefabPath = string.Format("Prefabs/UI/Notifications/{0}", name);

        var prefab = Resources.Load(prefabPath) as GameObject;

        if (prefab != null)
        {
            var popup = Instantiate(prefab);
            popup.name = name;
            popup.transform.SetParent(transform, false);
            // Kept inactive until the notification's Open activates it; SetParent with false keeps
            // the prefab's local layout.
            popup.SetActive(false);
            return popup;
        }
        else
        {
            // Removes the head of the queue before throwing; in the player's own park, that head
            // is the message being built.
            _popupQueue.Remove(_popupQueue.First());
            throw new Exception("No prefab found for notification " + name);
        }
    }

    private Dictionary<string, object> BuildDictionaryFromParams(params object[] data)
    {
        var dic = new Dictionary<string, object>();
        // Reads arguments as key/value pairs: ("a", 1, "b", 2) yields a -> 1 and b -> 2; keys use
        // ToString and must be unique.
        for (var i = 0; i < data.Length; i += 2)
        {
            dic.Add(data[i].ToString(), data[i + 1]);
        }

        return dic;
    }

    private void ShowOverlay()
    {
        if (_activePopup != null)
        {
            ModalOverlay.gameObject.SetActive(true);
        }
        else
        {
            HideOverlay();
        }
    }

    private void HideOverlay()
    {
        ModalOverlay.gameObject.SetActive(false);
    }
}
