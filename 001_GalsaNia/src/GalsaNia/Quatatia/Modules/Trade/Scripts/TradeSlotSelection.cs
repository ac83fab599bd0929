/*
 * Shows the player's trade slots in a paged list and hands the chosen slot to TradeWindow for card
 * selection. Init subscribes to slot-change and offer-canceled messages, builds the provider once
 * and asks the trade manager to refresh the slots. Each TradeSlotsChangedMessage reloads the list
 * from _trade.TradeSlots, and a canceled offer triggers another refresh. Show decides whether
 * slots can be picked: the flag is copied into each slot view model as it is filled, and it also
 * gates SelectTradeSlot.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    using TradeSlot = VOTradeSlot<ICard>;

    public class TradeSlotSelection : ViewModelBehavior
    {
        /// <summary>
        /// Set only by SelectTradeSlot, and only while selection is enabled.
        /// </summary>
        public TradeSlot SelectedTradeSlot { get; set; }

        public TradeWindow TradeWindow;

        public PagedListConfig PagedListConfig;

        private PagedListProvider<VOTradeSlot<ICard>, TradeSlotViewModel> _pageContentProvider;
        private ITradeManager<ICard> _trade;

        /// <summary>
        /// Set by Show. It decides both the Selectable flag on rows filled afterwards and whether
        /// SelectTradeSlot does anything.
        /// </summary>
        private bool _selectionEnabled;

        protected override void registerServices()
        {
            base.registerServices();
            this._trade = this._serviceLocator.GetService<ITradeManager<ICard>>();
        }

        protected override void Init()
        {
            base.Init();
            // Both subscriptions are registered for cleanup.
            AddSubscribtionForCleanup(_bus.Subscribe<TradeSlotsChangedMessage>(OnSlotsChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferCanceledMessage>(OnOfferCanceled)); 

            if (_pageContentProvider == null)
            {
                _pageContentProvider = new PagedListProvider<TradeSlot, TradeSlotViewModel>(PagedListConfig)
                {
                    UpdateDelegate = UpdateSlot,
                    ResetDelegate = ResetSlot
                };
            }

            _trade.RefreshTradeSlots();
        }

        private void UpdateSlot(TradeSlotViewModel vm, VOTradeSlot<ICard> data)
        {
            // Selectable is copied when a row is filled, so rows that are already shown keep the
            // old value until the provider updates them again.
            vm.Selectable = _selectionEnabled;
            vm.TradeSlot = data;
        }

        private void ResetSlot(TradeSlotViewModel vm)
        {
            vm.TradeSlot = null;
        }

        public void Show(bool slotsSelectable = true)
        {
            _selectionEnabled = slotsSelectable;
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void SelectTradeSlot(TradeSlotViewModel vm)
        {
            if (_selectionEnabled)
            {
                SelectedTradeSlot = vm.TradeSlot;
                TradeWindow.ShowTradeSelection();
            }
        }

        public void Back()
        {
            TradeWindow.ShowOffers();
        }

        public void CancelOffer(TradeSlotViewModel vm)
        {
            // The row must hold a slot with an offer, since its Offer.Id is read directly. The
            // list is refreshed later through OnOfferCanceled.
            _trade.CancelOffer(vm.TradeSlot.Offer.Id);
        }

        private void OnSlotsChanged(TradeSlotsChangedMessage message)
        {
            // The provider is replaced with the manager's current slots on every change.
            _pageContentProvider.UpdateData(_trade.TradeSlots, false);
        }

        private void OnOfferCanceled(TradeOfferCanceledMessage message)
        {
            // A canceled offer changes the slots, so a refresh is requested; its result arrives
            // through OnSlotsChanged if the manager publishes TradeSlotsChangedMessage.
            _trade.RefreshTradeSlots();
        }
    }
}
