/*
 * Backend notification payload that carries the three cards for the card-select popup;
 * SelectedCard is the one that gets granted.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendCardSelectNotificationData : BackendNotificationData
    {
    
        public ICard SelectedCard { get; set; }
        public ICard SecondCard { get; set; }
        public ICard ThirdCard { get; set; }
    }
}
