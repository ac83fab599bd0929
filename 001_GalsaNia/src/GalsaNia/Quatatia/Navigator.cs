using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia
{
    /// <summary>
    /// Follows the Navigate messages to know which windows are open, and tells of each window that
    /// opens or closes. The window of that type that the scene holds is shown, handed the
    /// message's window action, or hidden.
    /// </summary>
    public class Navigator
    {
        private readonly IMessageBus _bus;
        private readonly HashSet<string> _openWindows = new HashSet<string>();

        public Navigator(IMessageBus bus)
        {
            _bus = bus;
            _bus.Subscribe<Navigate>(OnNavigate);
        }

        /// <summary>
        /// Windows are named by their type name, as the tutorial data names them.
        /// </summary>
        public bool IsWindowOpen(string windowType)
        {
            return windowType != null && _openWindows.Contains(windowType);
        }

        private void OnNavigate(Navigate msg)
        {
            if (msg.WindowType == null)
            {
                return;
            }
            var window = Object.FindObjectOfType(msg.WindowType, true) as Component;
            if (msg.Action == NavigateAction.Show)
            {
                if (window != null)
                {
                    window.gameObject.SetActive(true);
                    var provider = window as IWindowActionProvider<BaseWindowAction>;
                    if (provider != null)
                    {
                        provider.SetWindowAction(msg.WindowAction as BaseWindowAction);
                    }
                }
                if (_openWindows.Add(msg.WindowType.Name))
                {
                    _bus.Publish(new WindowOpenedMessage(this, msg.WindowType));
                }
            }
            else if (msg.Action == NavigateAction.Close)
            {
                if (window != null)
                {
                    window.gameObject.SetActive(false);
                }
                if (_openWindows.Remove(msg.WindowType.Name))
                {
                    _bus.Publish(new WindowClosedMessage(this, msg.WindowType));
                }
            }
        }
    }
}
