using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

/// <summary>
/// Sits on a popup beside its notification view and learns the popup it serves each time the
/// popup gets new data.
/// </summary>
public class BasicPopupFunctions : MonoBehaviour
{
    public INotification Popup { get; private set; }

    public void OnPopupDataUpdate(INotification popup)
    {
        Popup = popup;
    }
}
