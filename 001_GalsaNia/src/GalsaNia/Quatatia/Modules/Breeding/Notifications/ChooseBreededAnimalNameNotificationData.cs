/*
 * Data bag for the naming popup. It holds the titles, two content lines and display flags, the
 * animal shown in the popup's image, and OnClose, which the popup stores as its close callback.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Notifications
{
    public class ChooseBreededAnimalNameNotificationData : INotificationData
    {
        public ChooseBreededAnimalNameNotificationData()
        {

        }

		public String Title { get; set;}
		public String SubTitle { get; set; }
		public String Content { get; set; }
		public String Content2 { get; set; }
		public PopupPriority Priority { get; set; }
		public bool ShowInForeignPark { get; set; }
        public AnimalDataProvider AnimalData { get; set; }
        public NotificationDelegate OnClose  { get; set; }
		public bool Minimizeable{ get; set;}
    }
}
