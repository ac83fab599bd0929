/*
 * Fills the level-up screen: Init binds the unlocked cards into a swipe list and the rewards into
 * a plain list. It does this through providers that are created on first use and kept for later
 * calls. The providers call UpdateCard, ResetCard and UpdateReward to bind each view model, and
 * the Card null checks elsewhere rely on ResetCard clearing empty slots. ResetAnimations, also
 * reached through CleanUp, puts every bound card and reward view back with Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Rewards 
{
    public class LevelUpConfig : MonoBehaviour
    {
        public Text TitleLabel;
        public Text ContentLabel;
        public Text RewardsLabel;
        public Text NextLevelLabel;

        public SwipeListConfig CardList;
        public ListConfig RewardList;

        protected SwipeListContentProvider<LevelUpCardViewModel, ICard> _cardListProvider;
        protected ListProvider<VOReward, RewardViewModel> _rewardContentProvider;

        /// <summary>
        /// Either list may be left unassigned, and that half is then skipped. With setAlpha, filled
        /// card views on the visible page, inactive ones included, are made fully transparent for a
        /// later animation.
        /// </summary>
        public virtual void Init(IEnumerable<ICard> cards, IEnumerable<VOReward> rewards, bool setAlpha = false) {
            if (CardList != null) {
                if(_cardListProvider == null)
                {
                    _cardListProvider = new SwipeListContentProvider<LevelUpCardViewModel, ICard>(CardList)
                    {
                        UpdateDelegate = UpdateCard,
                        ResetDelegate = ResetCard,
                    };
                } 
                _cardListProvider.UpdateData(cards);
                CardList.UpdateDataProvider(_cardListProvider);

                if(setAlpha)
                {
                    foreach(var cardVM in CardList.GetCurrentVisiblePage().GetComponentsInChildren<LevelUpCardViewModel>(true))
                    {
                        if(cardVM.Card != null)
                        {
                            cardVM.GetComponentInChildren<CanvasGroup>().alpha = 0;
                        }
                    }
                }
            }

            if (RewardList != null) {
                if(_rewardContentProvider == null)
                {
                    _rewardContentProvider = new ListProvider<VOReward, RewardViewModel>(RewardList)
                    {
                        UpdateDelegate = UpdateReward
                    };  
                }
                
                _rewardContentProvider.UpdateData(rewards);
            }
        }

        public void CleanUp()
        {
            ResetAnimations();
        }

        public void ResetAnimations()
        {
            // Only active card views are found here, since GetComponentsInChildren is called
            // without includeInactive.
            if (CardList.GetCurrentVisiblePage() != null)
            {
                foreach (var card in CardList.GetCurrentVisiblePage().GetComponentsInChildren<LevelUpCardViewModel>())
                {
                    if (card != null && card.Card != null)
                    {
                        card.Reset();
                    }
                }
            }
            

            // Expects Init to have created the reward provider; views without a Card are skipped.
            foreach(var reward in _rewardContentProvider.DataProvider)
            {
                if(reward != null && reward.Card != null)
                {
                    reward.Reset();
                }
            }
        }

        private void UpdateReward(RewardViewModel vm, VOReward data)
        {
            vm.Reward = data;
        }

        private void UpdateCard(LevelUpCardViewModel comp, ICard data, int index)
        {
            comp.Card = data;
        }

        /// <summary>
        /// Card slot binding for the swipe list provider; ResetCard sets the slot back to null, so
        /// later checks treat it as empty.
        /// </summary>
        private void ResetCard(LevelUpCardViewModel comp, int index)
        {
            comp.Card = null;
        }
    }
}
