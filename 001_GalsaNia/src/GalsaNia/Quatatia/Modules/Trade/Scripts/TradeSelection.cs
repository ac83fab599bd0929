/*
 * Two-sided card picker for a trade: the left list holds the player's own cards to offer and the
 * right list holds cards to request. Each side has its own rarity and type filter. Init builds
 * both providers once, closes all four filter popups, resets both filters and their icons, and
 * loads both lists. A filter change reloads only that side through ICardPartManager.FilterCards,
 * and each reload clears that side's chosen card. ContinueButton is interactable only while both
 * OwnCard and RequestedCard are set. Each Toggle method closes the other three filter popups, so
 * at most one of them is open at a time.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeSelection : ViewModelBehavior
    {
        /// <summary>
        /// Chosen own card (left list) and requested card (right list); CheckButton reads both.
        /// </summary>
        public ICard OwnCard;
        public ICard RequestedCard;

        public TradeWindow TradeWindow;

        public SwipeListConfig SwipeListConfigLeft;
        public SwipeListConfig SwipeListConfigRight;

        private SwipeListContentProvider<CardPartSelectionViewModel, ICard> pageContentProviderRight;
        private SwipeListContentProvider<CardPartDetailViewModel, ICard> pageContentProviderLeft;

        public Button ContinueButton;

        public GameObject TypeFilterLeft;
        public GameObject TypeFilterRight;

        public GameObject RarityFilterLeft;
        public GameObject RarityFilterRight;

        public Image FilterSpriteImageLeft;

        public Image FilterSpriteImageRight;

        /// <summary>
        /// A null type list means no type filter, and CardRarity.None means no rarity filter; Init
        /// and the "All" handlers restore these values.
        /// </summary>
        private List<CardType> typeFilterLeft;
        private List<CardType> typeFilterRight;
        private CardRarity currentFilterLeft = CardRarity.None;
        private CardRarity currentFilterRight = CardRarity.None;

        public Sprite DefaultFilterSprite;

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        protected override void Init()
        {
            base.Init();
            // Each provider is created only once, so a later Init reuses it with the same
            // delegates and page-change handlers.
            if (pageContentProviderRight == null)
            {
                pageContentProviderRight = new SwipeListContentProvider<CardPartSelectionViewModel, ICard>(SwipeListConfigRight)
                {
                    UpdateDelegate = UpdateCardRight,
                    ResetDelegate = ResetCardRight
                };
                pageContentProviderRight.OnSubsetChanged += OnPageChangedRight;
            }
            if (pageContentProviderLeft == null)
            {
                pageContentProviderLeft = new SwipeListContentProvider<CardPartDetailViewModel, ICard>(SwipeListConfigLeft)
                {
                    UpdateDelegate = UpdateCardLeft,
                    ResetDelegate = ResetCardLeft
                };
                pageContentProviderLeft.OnSubsetChanged += OnPageChangedLeft;
            }
            // All four popups are closed and both filters are reset before loading, so every Init
            // starts from the unfiltered lists.
            TypeFilterLeft.SetActive(false);
            TypeFilterRight.SetActive(false);
            RarityFilterLeft.SetActive(false);
            RarityFilterRight.SetActive(false);
            currentFilterLeft = CardRarity.None;
            currentFilterRight = CardRarity.None;
            typeFilterLeft = null;
            typeFilterRight = null;
            FilterSpriteImageLeft.sprite = DefaultFilterSprite;
            FilterSpriteImageRight.sprite = DefaultFilterSprite;
            // Both loads also clear OwnCard and RequestedCard, leaving the continue button
            // disabled until the user picks on both sides.
            ShowCardsLeft();
            ShowCardsRight();
        }

        private void CheckButton()
        {
            // Example: with OwnCard set and RequestedCard null, the button stays non-interactable.
            ContinueButton.interactable = OwnCard != null && RequestedCard != null;
        }

        private void OnPageChangedLeft(object sender, System.EventArgs eventArgs)
        {
        }

        private void ResetCardLeft(CardPartDetailViewModel comp, int index)
        {
            comp.Card = null;
        }

        private void UpdateCardLeft(CardPartDetailViewModel comp, ICard data, int index)
        {
            comp.Card = data;
        }

        private void UpdateCardRight(CardPartSelectionViewModel vm, ICard data, int index)
        {
            vm.Card = data;
        }

        private void ResetCardRight(CardPartSelectionViewModel vm, int index)
        {
            vm.Card = null;
        }

        public IEnumerator SelectPartSelection(ICard data)
        {
            yield return new WaitForEndOfFrame(); // needed here, otherwise selection state in comps is not yet updated
            RequestedCard = data;
            CheckButton();

            // Only the right-hand view models on the current page are updated. Each is marked if
            // its card equals the requested one, so at most the matching entries stay selected.
            var vms = pageContentProviderRight.GetComponentsForCurrentPage();
            foreach (var vm in vms)
            {
                vm.Selected = Equals(vm.Card, data);
            }
        }

        private IEnumerator SelectCard(ICard data)
        {
            yield return new WaitForEndOfFrame(); // needed here, otherwise selection state in comps is not yet updated
            OwnCard = data;
            CheckButton();

            // Unlike the right side, the left view models show selection by activating their
            // SelectedState object rather than through a Selected property.
            var vms = pageContentProviderLeft.GetComponentsForCurrentPage();
            foreach (var vm in vms)
            {
                vm.SelectedState.SetActive(Equals(vm.Card, data));
            }
        }

        public void Back()
        {
            TradeWindow.ShowTradeSlotSelection();
        }

        private void ShowCardsLeft()
        {
            // Each reload drops the current own-card choice and updates the button before the new
            // list is loaded.
            this.OwnCard = null;
            CheckButton();

            // The result is copied into a new list for the provider. The two sides differ only in
            // the third argument: true here and false on the right.
            var cards =
                new List<ICard>(
                    ServiceLocator.Instance.GetService<ICardPartManager>()
                        .FilterCards(currentFilterLeft, typeFilterLeft, true, "", true));
            // The provider gets the data first, then the swipe list is told to read from it again.
            pageContentProviderLeft.UpdateData(cards);
            SwipeListConfigLeft.UpdateDataProvider(pageContentProviderLeft);
        }

        private void ShowCardsRight()
        {
            // As on the left, every reload clears the requested card and disables continue.
            RequestedCard = null;
            CheckButton();
            var cards =
                new List<ICard>(
                    ServiceLocator.Instance.GetService<ICardPartManager>()
                        .FilterCards(currentFilterRight, typeFilterRight, false, "", true));
            pageContentProviderRight.UpdateData(cards);
            SwipeListConfigRight.UpdateDataProvider(pageContentProviderRight);
        }

        public void FilterByCardRarityComponentLeft(CardRarityFilterComponent rarity)
        {
            // The method reacts only when the rarity's Toggle is on. A call for a toggle being
            // switched off changes nothing, and the popup stays open.
            if (rarity.gameObject.GetComponent<Toggle>().isOn)
            {
                this.currentFilterLeft = rarity.CardRarity;
                ShowCardsLeft();
                RarityFilterLeft.SetActive(false);
            }
        }

        public void FilterByCardRarityComponentLeftAll(Toggle toggle)
        {
            if (toggle.isOn)
            {
                // CardRarity.None removes the rarity filter for the left list.
                this.currentFilterLeft = CardRarity.None;
                ShowCardsLeft();
                RarityFilterLeft.SetActive(false);
            }
        }

        public void FilterByCardRarityComponentRightAll(Toggle toggle)
        {
            if (toggle.isOn)
            {
                // CardRarity.None removes the rarity filter for the right list.
                this.currentFilterRight = CardRarity.None;
                ShowCardsRight();
                RarityFilterRight.SetActive(false);
            }
        }

        public void FilterByCardRarityComponentRight(CardRarityFilterComponent rarity)
        {
            if (rarity.gameObject.GetComponent<Toggle>().isOn)
            {
                this.currentFilterRight = rarity.CardRarity;
                ShowCardsRight();
                RarityFilterRight.SetActive(false);
            }
        }

        public void SetCardTypeFilterLeft(CardConfigurationComponent filterComponent)
        {
            // An empty array or a single CardType.Unknown both mean no type filter (null). For
            // example, [Unknown] gives null, while [A, B] gives a two-entry list.
            if (filterComponent.CardTypes.Length == 0 || (filterComponent.CardTypes.Length == 1 && filterComponent.CardTypes[0] == CardType.Unknown))
                typeFilterLeft = null;
            else
                typeFilterLeft = new List<CardType>(filterComponent.CardTypes);

            // The chosen filter's icon replaces the left filter button sprite until the next Init
            // puts back DefaultFilterSprite.
            FilterSpriteImageLeft.sprite = filterComponent.gameObject.GetComponent<IconProvider>().Icon.sprite;

            ShowCardsLeft();
            TypeFilterLeft.SetActive(false);
        }

        public void SetCardTypeFilterRight(CardConfigurationComponent filterComponent)
        {
            // Same rule as the left side: an empty array or a lone CardType.Unknown clears the
            // filter.
            if (filterComponent.CardTypes.Length == 0 || (filterComponent.CardTypes.Length == 1 && filterComponent.CardTypes[0] == CardType.Unknown))
                typeFilterRight = null;
            else
                typeFilterRight = new List<CardType>(filterComponent.CardTypes);

            // The chosen filter's icon replaces the right filter button sprite until the next Init
            // puts back DefaultFilterSprite.
            FilterSpriteImageRight.sprite = filterComponent.gameObject.GetComponent<IconProvider>().Icon.sprite;

            ShowCardsRight();
            TypeFilterRight.SetActive(false);
        }

        #region Pagination

        private void OnPageChangedRight(object sender, System.EventArgs e)
        {
        }

        #endregion

        #region Filter

        public void ToggleTypeFilterLeft()
        {
            // The method tests activeInHierarchy, not activeSelf. If a parent of the popup is
            // inactive, the popup reads as closed, so the call sets it active.
            TypeFilterLeft.SetActive(!TypeFilterLeft.activeInHierarchy);
            TypeFilterRight.SetActive(false);
            RarityFilterLeft.SetActive(false);
            RarityFilterRight.SetActive(false);
        }

        public void ToggleTypeFilterRight()
        {
            TypeFilterLeft.SetActive(false);
            TypeFilterRight.SetActive(!TypeFilterRight.activeInHierarchy);
            RarityFilterLeft.SetActive(false);
            RarityFilterRight.SetActive(false);
        }

        public void ToggleRarityFilterLeft()
        {
            TypeFilterLeft.SetActive(false);
            TypeFilterRight.SetActive(false);
            RarityFilterLeft.SetActive(!RarityFilterLeft.activeInHierarchy);
            RarityFilterRight.SetActive(false);
        }

        public void ToggleRarityFilterRight()
        {
            TypeFilterLeft.SetActive(false);
            TypeFilterRight.SetActive(false);
            RarityFilterLeft.SetActive(false);
            RarityFilterRight.SetActive(!RarityFilterRight.activeInHierarchy);
        }

        #endregion
    }
}
