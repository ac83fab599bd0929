/*
 * Bus messages that request a popup. ShowPopupMessage carries the popup type, its buttons and its
 * data. The two derived messages prebuild a StandardNotification config, one for plain text and
 * one for errors. When no buttons are given, a derived message adds a single localized OK button
 * whose label is padded with three spaces on each side and which plays the button_ok sound.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Services;

// ReSharper disable once CheckNamespace

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class ShowPopupMessage : MessageBase
    {
        public Type PopupType;

        public IEnumerable<NotificationButton> Buttons;

        public INotificationData Data;

        /// <summary>
        /// Unpacks a NotificationConfig into the three public fields.
        /// </summary>
        public ShowPopupMessage(object sender, NotificationConfig config) : base(sender)
        {
            PopupType = config.Type;
            Buttons = config.Buttons;
            Data = config.Data;
        }

        public ShowPopupMessage(object sender, Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
            : base(sender)
        {
            PopupType = type;
            Buttons = buttons;
            Data = data;
        }
    }

    public class ShowTextMessage : ShowPopupMessage
    {
        /// <summary>
        /// The icon variant. It sets ShowInForeignPark to true and falls back to the default OK
        /// button when buttons is null.
        /// </summary>
        public ShowTextMessage(object sender, string text, string title, string icon, NotificationButton[] buttons = null) 
            : base(sender, new NotificationConfig(typeof(StandardNotification),
                buttons ?? new[] {new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")},
                new StandardNotificationData
                {
                    Title = title,
                    Content = text,
                    Icon = icon,
                    ShowInForeignPark = true
                }))
        {
        }

        /// <summary>
        /// Same as the icon variant, but the popup shows a card instead of an icon.
        /// </summary>
        public ShowTextMessage(object sender, string text, string title, GalsaNia.Quatatia.Modules.Cards.ICard card, NotificationButton[] buttons = null)
            : base(sender, new NotificationConfig(typeof(StandardNotification), buttons ?? new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") },
                new StandardNotificationData
                {
                    Title = title,
                    Content = text,
                    Card = card,
                    ShowInForeignPark = true
                }))
        {
        }
    }
    
    public class ShowErrorMessage : ShowPopupMessage
    {
        /// <summary>
        /// A null title falls back to the localized general_error text. The icon is error, and the
        /// buttons are always the single OK button.
        /// </summary>
        public ShowErrorMessage(object sender, string text, string title = null) : base(sender,
            new NotificationConfig(typeof(StandardNotification),
                new[] {new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")},
                new StandardNotificationData
                {
                    Title = title != null ? title : Loca.Get("general_error"), Content = text, Icon = "error",
                    ShowInForeignPark = true
                }))
        {
        }
    }
}
