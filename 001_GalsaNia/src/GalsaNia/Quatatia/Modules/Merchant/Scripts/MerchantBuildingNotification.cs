/*
 * Shows a merchant notification with a title, text content and a countdown to the end of the
 * slot's cooldown. ProcessData stores the data, fills the texts and draws the time once. OnEnable
 * shows the timer widgets and starts the base class timer only when data with a slot is already
 * present; otherwise it hides them. Each tick redraws the countdown through Refresh and stops the
 * timer once no time is left. OnDisable stops the timer so it does not tick while the object is
 * inactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Galsania.Quatatia.Modules.Merchant;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace Galsania.Quatatia.Modules.Merchant.Scripts {
    public class MerchantBuildingNotification : AbstractNotification<MerchantNotificationData>
    {
        public Text Title;
        public Text Content;
        public Text SpeedUpText;
        public Text Time;
        public Image TimeIcon;
        public GameObject NextTaskNode;

        private MerchantNotificationData _merchantData;

        public void OnDisable()
        {
            StopTimer();
        }

        public void OnEnable()
        {
            if(_merchantData != null && _merchantData.Slot != null)
            {
                Time.gameObject.SetActive(true);
                SpeedUpText.gameObject.SetActive(true);
                TimeIcon.gameObject.SetActive(true);
                StartTimer(1);
            }
            else
            {
                Time.gameObject.SetActive(false);
                SpeedUpText.gameObject.SetActive(false);
                TimeIcon.gameObject.SetActive(false);
            }
        }

        protected override void ProcessData(MerchantNotificationData data)
        {
            _notificationData = data;
            _merchantData = data;
            Title.text = data.Title;
            // The content may hold "<br>" tags, and they are turned into real line breaks for the
            // Text component.
            Content.text = data.Content.Replace("<br>", "\n");
            SpeedUpText.text = GalsaNia.Quatatia.Services.Loca.Get("popup_merchant_description_cooldown_text");
            Refresh();
        }

        protected override void OnTimerTick()
        {
            if (_notificationData != null) {
                Refresh();
                // Refresh has already drawn the last value before this check, so the timer stops
                // with the zero or negative time on screen.
                if (_merchantData.Slot != null && _merchantData.Slot.CooldownExpiresDelta != null
                    && _merchantData.Slot.CooldownExpiresDelta.GetRemainingSeconds() <= 0)
                {
                    StopTimer();
                }
            }
        }

        private void Refresh()
        {
            // Without a slot or a cooldown delta the widgets are left alone, so Time keeps its
            // last text.
            if (_merchantData == null || _merchantData.Slot == null || _merchantData.Slot.CooldownExpiresDelta == null)
                return;

            // The guard above makes Slot non-null here, so this always activates the node.
            NextTaskNode.SetActive(_merchantData.Slot != null);

            if (_merchantData.Slot != null)
            {
                float remainingSeconds = _merchantData.Slot.CooldownExpiresDelta.GetRemainingSeconds();
                Time.text = DateUtils.timeSpanString(remainingSeconds, true);
            }
        }
    }
}
