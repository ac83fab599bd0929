/*
 * Drives the trade screen: one window with six sub-views (parts overview, slot selection, trade
 * selection, accept selection, partner selection, offers overview). Each Show method shows one of
 * them, hides the other five, highlights the storage or trade tab and sets a localized title.
 * Services are fetched in registerServices. OnAwake then looks up the building card that unlocks
 * trading. When the park lacks trading rights, most trade-tab views raise a popup that either
 * leads to the shop for that card or closes the window. Trade and AcceptOffer read the selections
 * held by the sub-views and pass them to the trade manager, and inserted or accepted offer
 * messages send the view back to the parts overview.
 */
using GalsaNia.Core.Messages;
using System;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
	public class TradeWindow : BaseWindow
	{
		#region Fields

		public Text WindowTitle;
		public PartsOverviewViewModel PartsOverview;

		public TradeSlotSelection SlotSelection;

		public TradeSelection TradeSelection;

		public TradeAcceptViewModel TradeAcceptSelection;

		public TradePartnerSelectionViewModel TradePartnerSelection;

		public OffersOverviewViewModel OffersOverview;

		public GameObject StorageTabActiveSprite;
		public GameObject TradeTabActiveSprite;

		/// <summary>
		/// _trade, _factoryManager, _parkManager and _cards stay null until registerServices runs.
		/// </summary>
		private ITradeManager<ICard> _trade;
		private IFactoryManager _factoryManager;
		private IParkManager _parkManager;
		private ICardManager _cards;
		/// <summary>
		/// Card of the building template of type "special_exchange", found in OnAwake. Its
		/// translation, type, category and id feed the unlock popup and the shop navigation.
		/// </summary>
		private ICard _buildingCard;

		#endregion

		#region Functions

		public TradeWindow()
		{
		}

		public override void OnAwake()
		{
			base.OnAwake();

			// Needs _factoryManager and _cards to be set by registerServices before this point.
			// The template lookup must return a template, because its card_id is read directly.
			BuildingFactory factory = _factoryManager.GetFactory<BuildingFactory>();
			
			_buildingCard = _cards.GetCard(factory.GetTemplateByType("special_exchange").card_id);
		}

		protected override void Init()
		{
			base.Init();
			// Both handlers send the user back to the parts overview after an offer is inserted or
			// accepted.
			AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferAcceptedMessage>(OnOfferAccepted));
			AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferInserted>(OnOfferInserted));
			// The window always opens on the storage tab.
			ShowPartsOverview();
		}
		/// <summary>
		/// Only warns: the popup is published, but the caller still shows its sub-view afterwards.
		/// The popup's buttons decide whether the window closes or the shop opens.
		/// </summary>
		private void CheckRights(){
			if (!_parkManager.ParkData.CanTrade) 
			{
				_bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), 	new[] 
				{ 
					new NotificationButton(_loca.GetString("alert_button_shop_goto_special_buildings"), GotoShop) , 
					new NotificationButton(_loca.GetString("alert_button_back"), OnClose)
				}, 
				new StandardNotificationData
				{
					Card = this._buildingCard,
					Title = _loca.GetString("popup_unlock_feature_title"),
					Content = _loca.GetString("trade_unlock_feature", "requirement", _buildingCard.Translation),
					OnClose = OnClose
				})));		
			}
		}
		private void OnClose(INotification not)
		{
			// Skips Close when the window's GameObject is already inactive, so a second callback
			// after the window is hidden does nothing.
			if (gameObject.activeSelf)
			{
				Close();
			}
		}
		private void GotoShop(INotification not)
		{
			// Closes the trade window first. It then asks navigation to show the shop, filtered to
			// the building card's type and category, with that card's id, so the user lands on the
			// item named in the unlock popup.
			Close();
			_bus.Publish(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ShopWindowAction
			{
				Filter = new CardFilter(_buildingCard.type, _buildingCard.category),
				CardId = _buildingCard.Id
			}, true));
		}
		#region Service

		protected override void registerServices()
		{
			base.registerServices();
			_trade = _serviceLocator.GetService<ITradeManager<ICard>>();
			_factoryManager = _serviceLocator.GetService<IFactoryManager>();
			// Taken from the own instance, so rights are checked for the player's own park.
			_parkManager = _serviceLocator.GetService<IInstanceManager>().Own.ParkManager;
			_loca = _serviceLocator.GetService<ILocalization>();
			_cards = _serviceLocator.GetService<ICardManager>();
		}

		#endregion

		#region Navigation

		/// <summary>
		/// Storage tab: the only view that lights StorageTabActiveSprite. It skips CheckRights, so
		/// parts can be browsed without trade rights.
		/// </summary>
		public void ShowPartsOverview()
		{
			PartsOverview.Show();
			SlotSelection.Hide();
			TradeSelection.Hide();
			TradeAcceptSelection.Hide();
			TradePartnerSelection.Hide();
			OffersOverview.Hide();
			StorageTabActiveSprite.SetActive(true);
			TradeTabActiveSprite.SetActive(false);
			WindowTitle.text = _loca.GetString("trade_parts_overview_headline");
		}

		public void ShowOffers()
		{
			PartsOverview.Hide();
			SlotSelection.Hide();
			TradeSelection.Hide();
			TradeAcceptSelection.Hide();
			TradePartnerSelection.Hide();
			OffersOverview.Show();
			CheckRights();
			StorageTabActiveSprite.SetActive(false);
			TradeTabActiveSprite.SetActive(true);
			WindowTitle.text = _loca.GetString("trade_offer_headline");
		}

		public void ShowTradeSlotSelection()
		{
			PartsOverview.Hide();
			SlotSelection.Show();
			TradeSelection.Hide();
			TradeAcceptSelection.Hide();
			TradePartnerSelection.Hide();
			OffersOverview.Hide();
			CheckRights();
			StorageTabActiveSprite.SetActive(false);
			TradeTabActiveSprite.SetActive(true);
			WindowTitle.text = _loca.GetString("trade_overview_headline");
		}

		public void ShowTradeSlotsOverview()
		{
			PartsOverview.Hide();
			// Same panel as in ShowTradeSlotSelection, but shown through the Show(false) overload.
			SlotSelection.Show(false);
			TradeSelection.Hide();
			TradeAcceptSelection.Hide();
			TradePartnerSelection.Hide();
			OffersOverview.Hide();
			WindowTitle.text = _loca.GetString("trade_overview_headline");
			StorageTabActiveSprite.SetActive(false);
			TradeTabActiveSprite.SetActive(true);
			CheckRights();
		}

		public void ShowTradeSelection()
		{
			PartsOverview.Hide();
			SlotSelection.Hide();
			TradeSelection.Show();
			TradeAcceptSelection.Hide();
			TradePartnerSelection.Hide();
			OffersOverview.Hide();
			CheckRights();
			WindowTitle.text = _loca.GetString("trade_request_headline");
			StorageTabActiveSprite.SetActive(false);
			TradeTabActiveSprite.SetActive(true);
		}

		/// <summary>
		/// Unlike the other trade-tab views, this one does not call CheckRights.
		/// </summary>
		public void ShowTradePartnerSelection()
		{
			PartsOverview.Hide();
			SlotSelection.Hide();
			TradeSelection.Hide();
			TradeAcceptSelection.Hide();
			TradePartnerSelection.Show();
			OffersOverview.Hide();
			WindowTitle.text = _loca.GetString("trade_friend_selection_headline");
			StorageTabActiveSprite.SetActive(false);
			TradeTabActiveSprite.SetActive(true);
		}

		public void ShowTradeAcceptSelection()
		{
			// Copied before Show, so the accept view already holds the offer chosen in
			// OffersOverview when it becomes visible.
			TradeAcceptSelection.SelectedOffer = OffersOverview.SelectedOffer;
			PartsOverview.Hide();
			SlotSelection.Hide();
			TradeSelection.Hide();
			TradeAcceptSelection.Show();
			TradePartnerSelection.Hide();
			OffersOverview.Hide();
			WindowTitle.text = _loca.GetString("trade_parts_overview_headline");
			StorageTabActiveSprite.SetActive(false);
			TradeTabActiveSprite.SetActive(true);
			CheckRights();
		}

		#endregion

		/// <summary>
		/// Looks up a public method named "Trade" on the runtime type of _trade and invokes it with
		/// six arguments in this order: own card, requested card, slot price, slot identifier,
		/// random-card flag, selected friend. Reflection binds these by position, so the order must
		/// match that method's parameters. GetMethod returns null when no such method exists and
		/// throws AmbiguousMatchException when the name is overloaded.
		/// SlotSelection.SelectedTradeSlot must be set.
		/// </summary>
		public void Trade()
		{
			_trade.GetType().GetMethod("Trade").Invoke(_trade, 
				new object[]
				{ 
					TradeSelection.OwnCard,
					TradeSelection.RequestedCard,
					SlotSelection.SelectedTradeSlot.Price,
					SlotSelection.SelectedTradeSlot.Identifier,
					TradeSelection.RequestedCard is VORandomCard,
					TradePartnerSelection.SelectedFriend
				});
		}

		public void AcceptOffer()
		{
			// Forwards the offer chosen in the offers overview, together with the insert price and
			// identifier that overview holds.
			_trade.AcceptOffer(OffersOverview.SelectedOffer, OffersOverview.InsertPrice, OffersOverview.Identifier);
		}

		#endregion

		#region Private Functions

		private void OnOfferInserted(TradeOfferInserted msg)
		{
			ShowPartsOverview();
		}

		private void OnOfferAccepted(TradeOfferAcceptedMessage msg)
		{
			ShowPartsOverview();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Localization service, assigned in registerServices. Every title and popup text in this
		/// window goes through it.
		/// </summary>
		public ILocalization _loca { get; set; }

		#endregion
		#region Navigation

		/// <summary>
		/// Tab button handler: the storage tab opens the parts overview.
		/// </summary>
		public void OnStorageClicked()
		{
			ShowPartsOverview();
		}

		/// <summary>
		/// The trade tab opens the offers list, which also runs the rights check.
		/// </summary>
		public void OnTradeClicked()
		{
			ShowOffers();
		}

		#endregion
	}
}
