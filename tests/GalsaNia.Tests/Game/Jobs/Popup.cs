using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>
  /// The popup the player sees (its screen is not built here): a click on one of its buttons.
  /// </summary>
  public class Popup : INotification {
    private INotificationData _data;
    public PopupManager Manager { get; set; }
    public void SetData(INotificationData data) { _data = data; }
    public INotificationData GetData() { return _data; }
    public void Close() { }
    public void Open() { }
    public void Minimize() { }
    public void AddButtons(IEnumerable<NotificationButton> buttons) { }

    public static void Click(ShowPopupMessage popup, int button = 0) {
      var clicked = popup.Buttons.ElementAt(button);
      clicked.Notification = new Popup { _data = popup.Data };
      clicked.OnUIButtonClicked(null);
    }
  }
}
