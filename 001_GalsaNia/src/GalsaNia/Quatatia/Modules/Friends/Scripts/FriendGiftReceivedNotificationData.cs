/*
 * Backend notification payload with the received friend gifts and an extra title for the content
 * area.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendGiftReceivedNotificationData : BackendNotificationData
    {
        public IEnumerable<FriendGift> Gifts { get; set; }
        public string ContentTitle { get; set; }
    }
}
