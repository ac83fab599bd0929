/*
 * Backend notification that shows received friend gifts in a swipe list, together with the title,
 * content and content title from its data. ProcessData stores the data, takes its close callback
 * and refills the list. The list provider is built on first use, and after that it only receives
 * new gift data. Each slot shows one FriendGift.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Trade;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    class FriendGiftReceivedNotification : BackendNotification<FriendGiftReceivedNotificationData>
    {
        public Text ContentLabel;
        public Text ContentTitleLabel;
        public Text TitleLabel;
        public SwipeListConfig CardViewConfig;

        private FriendGiftReceivedNotificationData _giftData;
        private SwipeListContentProvider<GiftCardViewModel, FriendGift> _cardProvider;

        protected override void ProcessData(FriendGiftReceivedNotificationData data)
        {
            base.ProcessData(data);

            _giftData = data;
            _onClose = _giftData.OnClose;
            TitleLabel.text = _giftData.Title;
            ContentLabel.text = _giftData.Content;
            ContentTitleLabel.text = _giftData.ContentTitle;
            RefreshSlots();
        }

        private void RefreshSlots()
        {
            if (_cardProvider == null)
            {
                _cardProvider =
                    new SwipeListContentProvider<GiftCardViewModel, FriendGift>(CardViewConfig)
                    {
                        UpdateDelegate = UpdateSlot,
                        ResetDelegate = ResetSlot
                    };
            }

            // The whole Gifts sequence replaces what the provider held before.
            _cardProvider.UpdateData(_giftData.Gifts);
            CardViewConfig.UpdateDataProvider(_cardProvider);
        }

        private void UpdateSlot(GiftCardViewModel vm, FriendGift gift, int index)
        {
            vm.Gift = gift;
        }

        private void ResetSlot(GiftCardViewModel vm, int index)
        {
            // Reset slots stay active; only their gift is set to null.
            vm.Gift = null;
        }
    }
}
