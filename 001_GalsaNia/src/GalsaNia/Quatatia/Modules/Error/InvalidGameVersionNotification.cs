/*
 * Overrides closing so that dismissing this notification opens the game's store page through
 * Application.OpenURL.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class InvalidGameVersionNotification : StandardNotification
    {
        public override void Close()
        {
            OpenStore();
        }

        private void OpenStore()
        {
            Application.OpenURL("market://details?id=com.example.farmgame");
        }
    }
}
