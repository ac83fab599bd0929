/*
 * Runs the booster pack window, which has a selection panel and a game panel, both hidden at
 * start. Bus messages drive it. A received-boosters message fills per-quality counts and prices
 * and shows the selection, where clicking a quality opens a pack through the manager or starts a
 * purchase. An opened-booster message stores the game data, builds the card list and cards, and
 * shows the game. Reveal and try messages update cards, buttons and advisor text, and a closed
 * message plays redeem effects and closes. Shared flags block duplicate try purchases, closes and
 * purchase credits.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    public class BoosterWindow : BaseWindow
    {
        /// <summary>
        /// Compared with CardsLeft; equality selects the advisor text for an untouched pack.
        /// </summary>
        private const int CARD_AMOUNT = 8;

        public Text WindowTitle;

        public RectTransform BoosterSelection;
        public RectTransform BoosterGame;

        //booster selection buttons
        public Text BronzeLabel;
        public Text SilverLabel;
        public Text GoldLabel;

        /// <summary>
        /// Price per quality, rebuilt on each received-boosters message; it must hold every quality
        /// whose count is zero, since selection labels and purchases index it directly.
        /// </summary>
        private Dictionary<BoosterQuality, VOBoosterPrice> _prices;

        /// <summary>
        /// Packs on hand per quality, null until the first received-boosters message; a count can
        /// reach 0 and stay in the dictionary.
        /// </summary>
        private Dictionary<BoosterQuality, int> _qualityAvailable;

        //Game panel vos
        public ListConfig CardList;
        public ListConfig Cards;

        //Game panel buttons
        public Button RevealRandom;
        public Button RedeemCards;

        public Button BuyAnotherTry;
        /// <summary>
        /// Found in OnAwake rather than assigned in the inspector.
        /// </summary>
        private Text BuyAnotherTryLabel;

        private ListProvider<VOBoosterListEntry, BoosterListEntryViewModel> _listDataProvider;
        private ListProvider<VOBoosterCard, BoosterCardViewModel> _cardsDataProvider;

        private bool _cardBought;
        /// <summary>
        /// True while a try purchase is pending; set in BuyBoosterTry and cleared on open, success,
        /// cancel or failure, so repeated clicks send one request.
        /// </summary>
        private bool _buyingAnotherTry;

        private IBoosterGameData _boosterGameData;

        private IBoosterManager _manager;
        private ILocalization _loca;
        private IPaymentManager _paymentManager;
        private BoosterPaymentService _paymentService;
        private ISoundManager _soundManager;

        public Text AdvisorTitle;
        public Text AdvisorText;
        private ICardManager _cardManager;
        /// <summary>
        /// Makes OnBoosterClosed act once per opened pack; cleared when a pack is opened from
        /// inventory.
        /// </summary>
        private bool _closed;

        /// <summary>
        /// Credits a bought pack only once per purchase; cleared when a purchase starts and set by
        /// the first success message.
        /// </summary>
        private bool _addedBooster;

        public override void OnAwake()
        {
            base.OnAwake();

            // Searches inactive children too and takes the first Text; First throws if the button
            // has none.
            this.BuyAnotherTryLabel = this.BuyAnotherTry.gameObject.GetComponentsInChildren<Text>(true).First();
        }

        protected override void registerServices()
        {
            base.registerServices();
            
            // Handlers and button methods below use these services without null checks.
            this._manager = this._serviceLocator.GetService<IBoosterManager>();
            this._paymentManager = this._serviceLocator.GetService<IPaymentManager>();
            this._paymentService = this._serviceLocator.GetService<BoosterPaymentService>();
            this._loca = this._serviceLocator.GetService<ILocalization>();
            this._soundManager = this._serviceLocator.GetService<ISoundManager>();
            this._cardManager = this._serviceLocator.GetService<ICardManager>();
        }

        protected override void Init()
        {
            base.Init();

            this.AddSubscribtionForCleanup(this._bus.Subscribe<BoosterOpenedMessage>(this.OnBoosterOpened));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<BoostersReceivedMessage>(this.OnBoostersReceived));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<CardRevealedMessage>(this.OnCardRevealed));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<BoosterTryBoughtMessage>(this.OnBoosterTryBought));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentCanceledMessage>(PaymentCanceled));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentFailMessage<BuyAnotherTryResponse>>(this.OnBoosterTryFailed));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<BoosterClosedMessage>(this.OnBoosterClosed));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentSuccessMessage<BuyBoosterResponse>>(this.OnBoosterBought));

            // Providers are created only on the first Init, so a repeated Init keeps the existing
            // lists.
            if (this._listDataProvider == null)
            {
                this._listDataProvider = new ListProvider<VOBoosterListEntry, BoosterListEntryViewModel>(CardList)
                {
                    UpdateDelegate = this.UpdateListCard
                };
            }

            if(this._cardsDataProvider == null)
            {
                this._cardsDataProvider = new ListProvider<VOBoosterCard, BoosterCardViewModel>(Cards)
                {
                    UpdateWithIndexDelegate = this.UpdateCard
                };
            }

            // Both panels stay hidden until a message handler switches to Selection or Game.
            this.SetCurrentState(WindowState.Default);
            this.RefreshBooster();
        }

        private void UpdateListCard(BoosterListEntryViewModel vm, VOBoosterListEntry data)
        {
            vm.Entry = data;
        }

        private void UpdateCard(BoosterCardViewModel vm, VOBoosterCard data, int index)
        {
            // Slots are 1-based: the first card after sorting gets slot 1, and RevealCard and
            // CardRevealedMessage use that number to find it.
            vm.SlotId = index + 1;
            vm.BoosterCard = data;
        }

        private void RefreshBooster()
        {
            this._manager.CheckForOpenBooster();
        }

        private void BoosterClicked(BoosterQuality quality)
        {
            // A pack of the quality still left is opened; otherwise a purchase starts. An entry
            // whose count has dropped to 0 remains in the dictionary, so the count is checked.
            if (this._qualityAvailable.ContainsKey(quality) && this._qualityAvailable[quality] > 0)
            {
                this._manager.OpenBooster((int)quality);
                // The local count drops right away, without relabelling the buttons.
                this._qualityAvailable[quality]--;
                _closed = false;
            }
            else
            {
                // Cleared so the next purchase success message adds the bought pack.
                _addedBooster = false;
                // Empty icon; _prices must hold this quality.
                BuyBoosterRequest request = new BuyBoosterRequest(_prices[quality], _paymentService, string.Empty);
                _paymentManager.ExecuteRequest(request);
            }
        }

        public void BronzeClicked()
        {
            BoosterClicked(BoosterQuality.Bronze);
        }

        public void SilverClicked()
        {
            BoosterClicked(BoosterQuality.Silver);
        }

        public void GoldClicked()
        {
            BoosterClicked(BoosterQuality.Gold);
        }

        public void BoosterCardClicked(BoosterCardViewModel vm)
        {
            // Cards already revealed or still animating ignore clicks.
            if(vm.BoosterCard.Revealed || vm.Revealing)
            {
                return;
            }

            // Free reveals are used first; a paid try is offered only once none are left and cards
            // remain, otherwise the click does nothing.
            if(this._boosterGameData.RevealsLeft > 0)
            {
                this._manager.RevealCard(vm.SlotId);
                return;
            }

            if(this._boosterGameData.CardsLeft > 0)
            {
                //show card buy dialog
                BuyBoosterTry(vm.SlotId);
            }
        }

        public void RevealRandomCards()
        {
            // Only with free reveals left, the same condition that shows the RevealRandom button.
            if (this._boosterGameData.RevealsLeft > 0)
            {
                this._manager.RevealRandomCards(this._boosterGameData.BoosterId);
            }
        }

        public void BuyTry()
        {
            // Passes -1 as the slot, unlike card clicks, which pass the card's 1-based slot.
            this.BuyBoosterTry(-1);
        }

        public void RedeemBoosterCards()
        {
            // Same condition that shows the RedeemCards button: all free reveals used.
            if (this._boosterGameData.RevealsLeft == 0)
            {
                this._manager.RedeemCards(_boosterGameData.BoosterId);
            }
        }

        private void BuyBoosterTry(int slotId)
        {
            if (this._buyingAnotherTry)
            {
                //still waiting form previous response
                return;
            }

            if(this._boosterGameData.RevealsLeft != 0)
            {
                //still free reveals left
                return;
            }

            var request = new BuyAnotherTryRequest(this._boosterGameData.BoosterId, this._boosterGameData.RevealPrice, slotId, this._paymentService);

            // Set before the request runs, so a second click during the payment flow hits the
            // guard above.
            this._buyingAnotherTry = true;

            this._paymentManager.ExecuteRequest(request);
        }

        private void SetCurrentState(WindowState state)
        {
            switch (state)
            {
                // Default hides both panels and leaves the title unchanged.
                case WindowState.Default:
                    this.BoosterSelection.gameObject.SetActive(false);
                    this.BoosterGame.gameObject.SetActive(false);
                    break;
                case WindowState.Selection:
                    this.BoosterSelection.gameObject.SetActive(true);
                    this.BoosterGame.gameObject.SetActive(false);
                    this.WindowTitle.text = Loca.Get("booster_packs_headline");
                    break;
                case WindowState.Game:
                    this.BoosterGame.gameObject.SetActive(true);
                    this.BoosterSelection.gameObject.SetActive(false);
                    this.WindowTitle.text = Loca.Get("booster_game_headline");
                    break;
            }
        }

        private void CreateCardList(IBoosterGameData data)
        {
            _listDataProvider.UpdateData(data.Names);
        }

        private void CreateCards(IBoosterGameData data)
        {
            //need to sort so we dont have 1,4,5,2,7, ...
            var cards = data.Cards.OrderBy(b => b.Id).ToList();
            _cardsDataProvider.UpdateData(cards);
        }

        private void UpdateButtonsAndAdvisor()
        {
            if(this.BuyAnotherTry != null)
            {
                // The buy-try button shows only when free reveals are spent and cards remain; its
                // label is set whenever a reveal price exists, even while the button is hidden.
                this.BuyAnotherTry.gameObject.SetActive(this._boosterGameData.RevealsLeft == 0 && this._boosterGameData.CardsLeft > 0);

                if(_boosterGameData.RevealPrice != null)
                {
                    BuyAnotherTryLabel.text = _loca.GetString("booster_window_premium_buy",
                        "price", _boosterGameData.RevealPrice.Price + string.Empty,
                        "currency", _loca.GetString(_boosterGameData.RevealPrice.GetCurrencyLocaKey()));
                }
            }

            if(this.RevealRandom != null)
            {
                this.RevealRandom.gameObject.SetActive(this._boosterGameData.RevealsLeft > 0);
            }

            if(this.RedeemCards != null)
            {
                this.RedeemCards.gameObject.SetActive(this._boosterGameData.RevealsLeft == 0);
            }

            // Advisor fields are optional; without both of them, only the buttons are updated.
            if(this.AdvisorText == null || this.AdvisorTitle == null)
            {
                return;
            }

            // Branches are tried in order. With 8 cards left the opened text shows. With 5 to 7
            // left, the revealing text always shows, with RevealsLeft filled in. With 4 or fewer
            // left and reveals remaining, the reveal-bought text shows. With exactly 4 left and
            // none remaining, the four-revealed text shows; with 3 or fewer and none remaining,
            // the bought-revealed text shows.
            if(this._boosterGameData.CardsLeft == CARD_AMOUNT)
            {
                this.AdvisorTitle.text = Loca.Get("booster_packs_opened_advisor_headline");
                this.AdvisorText.text = Loca.Get("booster_packs_opened_advisor_content");
            }
            else if(this._boosterGameData.CardsLeft > 4)
            {
                this.AdvisorTitle.text = Loca.Get("booster_packs_revealing_advisor_headline", "left", this._boosterGameData.RevealsLeft + string.Empty);
                this.AdvisorText.text = Loca.Get("booster_packs_revealing_advisor_content", "left", this._boosterGameData.RevealsLeft + string.Empty);
            }
            else if(this._boosterGameData.CardsLeft <= 4 && this._boosterGameData.RevealsLeft > 0)
            {
                this.AdvisorTitle.text = Loca.Get("booster_packs_reveal_bought_advisor_headline");
                this.AdvisorText.text = Loca.Get("booster_packs_reveal_bought_advisor_content");
            }
            else if(this._boosterGameData.CardsLeft == 4 && this._boosterGameData.RevealsLeft == 0)
            {
                this.AdvisorTitle.text = Loca.Get("booster_packs_four_revealed_advisor_headline");
                this.AdvisorText.text = Loca.Get("booster_packs_four_revealed_advisor_content");
            }
            else if(this._boosterGameData.CardsLeft < 4 && this._boosterGameData.RevealsLeft == 0)
            {
                this.AdvisorTitle.text = Loca.Get("booster_packs_bought_revealed_advisor_headline");
                this.AdvisorText.text = Loca.Get("booster_packs_bought_revealed_advisor_content");
            }
        }

        private void OnBoosterOpened(BoosterOpenedMessage msg)
        {
            // Replaces the previous game data and clears the pending-purchase flags before
            // building the lists.
            this._boosterGameData = msg.BoosterGameData;
            this._cardBought = false;
            this._buyingAnotherTry = false;
            this.CreateCardList(msg.BoosterGameData);
            this.CreateCards(msg.BoosterGameData);
            this._soundManager.PlaySound("place_cards");
            this.SetCurrentState(WindowState.Game);
            this.UpdateButtonsAndAdvisor();
        }

        private void OnBoostersReceived(BoostersReceivedMessage msg)
        {
            // Both dictionaries are rebuilt from scratch, dropping local counts from earlier
            // clicks.
            _qualityAvailable = new Dictionary<BoosterQuality, int>();

            foreach (var boosters in msg.Boosters)
            {
                // Entries of the same quality add up, e.g. Bronze 2 and Bronze 1 give 3.
                AddBooster(boosters);
            }

            //can't use price providers because selections don't include prices
            _prices = new Dictionary<BoosterQuality, VOBoosterPrice>();
            foreach(var price in msg.Prices)
            {
                // Add throws ArgumentException if two prices share a quality.
                _prices.Add(price.Quality, price);
            }

            this.UpdateSelectionButtons();

            this.SetCurrentState(WindowState.Selection);
        }

        private void UpdateSelectionButtons()
        {
            var bronzeAmount = this._qualityAvailable.ContainsKey(BoosterQuality.Bronze) ? this._qualityAvailable[BoosterQuality.Bronze] : 0;
            var silverAmount = this._qualityAvailable.ContainsKey(BoosterQuality.Silver) ? this._qualityAvailable[BoosterQuality.Silver] : 0;
            var goldAmount = this._qualityAvailable.ContainsKey(BoosterQuality.Gold) ? this._qualityAvailable[BoosterQuality.Gold] : 0;

            // A nonzero count shows an open label with the count; zero shows a buy label with the
            // price and localized currency.
            if (bronzeAmount != 0)
            {
                this.BronzeLabel.text = this._loca.GetString("booster_button_open", "count", bronzeAmount + string.Empty);
            }
            else
            {
                IPrice price = _prices[BoosterQuality.Bronze];
                this.BronzeLabel.text = this._loca.GetString("booster_button_buy", 
                    "amount", price.Price + string.Empty, "currency", _loca.GetString(price.GetCurrencyLocaKey()));
            }

            if (silverAmount != 0)
            {
                this.SilverLabel.text = this._loca.GetString("booster_button_open", "count", silverAmount + string.Empty);
            }
            else
            {
                IPrice price = _prices[BoosterQuality.Silver];
                this.SilverLabel.text = this._loca.GetString("booster_button_buy",
                    "amount", price.Price + string.Empty, "currency", _loca.GetString(price.GetCurrencyLocaKey()));
            }

            if (goldAmount != 0)
            {
                this.GoldLabel.text = this._loca.GetString("booster_button_open", "count", goldAmount + string.Empty);
            }
            else
            {
                IPrice price = _prices[BoosterQuality.Gold];
                this.GoldLabel.text = this._loca.GetString("booster_button_buy",
                    "amount", price.Price + string.Empty, "currency", _loca.GetString(price.GetCurrencyLocaKey()));
            }
        }

        /// <summary>
        /// Adds booster.Count to the quality's total, creating the entry the first time the quality
        /// appears.
        /// </summary>
        private void AddBooster(VOBooster booster)
        {
            if(this._qualityAvailable.ContainsKey(booster.Quality))
            {
                this._qualityAvailable[booster.Quality] += booster.Count;
            }
            else
            {
                this._qualityAvailable.Add(booster.Quality, booster.Count);
            }
        }

        private void OnCardRevealed(CardRevealedMessage msg)
        {
            //find card at position and sent it the card (viewmodel does all view stuff)
            BoosterCardViewModel bcvm = null;

            // A targeted reveal finds its card by slot, and First throws if no slot matches. A
            // random reveal prefers the card with the revealed id and falls back to the first
            // unrevealed card, as does a reveal without a card.
            if(!msg.RandomCard)
            {
                bcvm = this._cardsDataProvider.DataProvider.First(b => b.SlotId == msg.SlotId);
            }
            else if(msg.Card != null && this._cardsDataProvider != null)
            {
                bcvm = this._cardsDataProvider.DataProvider.FirstOrDefault(b => b.Card.Id == msg.Card.Id);
                
                if(bcvm == null)
                {
                    bcvm = this._cardsDataProvider.DataProvider.First(b => !b.IsRevealed());
                }
            }
            else
            {
                bcvm = this._cardsDataProvider.DataProvider.First(b => !b.IsRevealed());
            }

            if (bcvm != null)
            {
                bcvm.PlayRevealRotation();
                // Rotation starts before the data is swapped to the revealed card.
                bcvm.BoosterCard = msg.Card;

                this._soundManager.PlaySound("turn_card");
            }
            
            //do the same with the entry in the list if we found one
            var entry = this._listDataProvider.DataProvider.FirstOrDefault(e => msg.Card != null && e.Entry.CardId == msg.Card.Id && !e.Entry.Revealed);

            // The lookup above matches only unrevealed entries with this card id, so one reveal
            // marks one entry even if the card is listed twice.
            if (entry != null)
            {
                entry.Entry.Revealed = true;
                entry.Revealed();
            }

            this.UpdateButtonsAndAdvisor();
        }

        private void OnBoosterTryBought(BoosterTryBoughtMessage msg)
        {
            this._cardBought = true;
            this._buyingAnotherTry = false;

            this.UpdateButtonsAndAdvisor();
        }

        private void PaymentCanceled(PaymentCanceledMessage msg)
        {
            // Any canceled payment clears the flag, not only a try purchase.
            _buyingAnotherTry = false;
        }

        private void OnBoosterTryFailed(PaymentFailMessage<BuyAnotherTryResponse> msg)
        {
            _buyingAnotherTry = false;
        }

        private void OnBoosterClosed(BoosterClosedMessage msg)
        {
            // Several closed messages for one pack are handled once.
            if(_closed)
            {
                return;
            }

            this._closed = true;

            // Effects are staggered: the first revealed card starts at 1.0, the next at 1.5, then
            // 2.0; unrevealed cards are skipped and do not advance the delay.
            float delay = 1.0f;
            foreach (var card in _cardsDataProvider.DataProvider)
            {
                // A fresh local on each pass, captured by the callback below.
                var boosterCardVMDelegate = card;

                // Animations stop on every card, revealed or not.
                boosterCardVMDelegate.StopAllAnimations();

                var boosterCard = boosterCardVMDelegate.BoosterCard;

                if (!boosterCard.Revealed)
                {
                    continue;
                }

                _bus.Publish(new ShowBoosterRedeemEffectMessage(this, boosterCardVMDelegate.transform.position, boosterCard, () => {
                    // Money cards are added locally with count 1. Other cards use the server copy
                    // in the message, matched by card id, and nothing is added when none matches.
                    if (boosterCard.type == CardType.Money)
                    {
                        _cardManager.AddCard(boosterCard, 1);
                        return;
                    }

                    var newCard = msg.Cards.FirstOrDefault(c => c.Id == boosterCardVMDelegate.Card.Id);

                    if (newCard != null)
                    {
                        _cardManager.AddCardFromServer(newCard);
                    }

                }, delay));

                delay += 0.5f;
            }

            _soundManager.PlaySound("card_shuffle");

            // The effect messages are already published, and the window closes at once without
            // animation.
            Close(CloseType.NeverAnimate);
        }

        private void OnBoosterBought(PaymentSuccessMessage<BuyBoosterResponse> msg)
        {
            // Repeated success messages for one purchase add the pack only once.
            if(this._addedBooster)
            {
                return;
            }

            this.AddBooster(msg.Response.Data.Booster);
            this._addedBooster = true;

            this.UpdateSelectionButtons();
        }

        public override string GetAdvisorText()
        {
            return this.BoosterSelection.gameObject.activeInHierarchy ? Loca.Get("booster_packs_advisor_content") : Loca.Get("booster_packs_four_revealed_advisor_content");
        }
    }
}
