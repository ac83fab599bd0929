/*
 * Extends the level-up screen so its cards and rewards appear one after another. Init hides the
 * visible cards and blocks input on the card list. A coroutine then gives each card and each
 * reward a spawn delay that grows by RewardSpawnDelay, and unblocks input once the last card delay
 * has passed.
 */
using System.Collections;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards 
{
    public class LevelUpAnimatedConfig : LevelUpConfig 
    {
        protected SwipeListContentProvider<LevelUpCardViewModel, ICard> _cardContentProvider;
 
        public float RewardSpawnDelay = 0.3f;

        private float _delay;

        public override void Init(IEnumerable<ICard> cards, IEnumerable<VOReward> rewards, bool setAlpha = true)
        {
            // The setAlpha argument is not forwarded; the base always runs with true, so the
            // visible cards start hidden.
            base.Init(cards, rewards, true);

            CardList.GetComponent<CanvasGroup>().blocksRaycasts = false;
            foreach(var cardVM in CardList.GetCurrentVisiblePage().GetComponentsInChildren<LevelUpCardViewModel>(true))
            {
                if(cardVM.Card != null)
                {
                    cardVM.GetComponentInChildren<CanvasGroup>().alpha = 0;
                }
            }

            StartCoroutine(StartAnimations());
        }

        private IEnumerator StartAnimations()
        {
            yield return new WaitForEndOfFrame();

            _delay = 0f;
            foreach(var card in CardList.GetCurrentVisiblePage().GetComponentsInChildren<LevelUpCardViewModel>(true))
            {
                if(card.Card != null)
                {
                    // Delays add up in visible order: with the default 0.3 and three filled cards
                    // they get 0.3, 0.6 and 0.9 seconds; empty slots (Card null) get none.
                    card.SpawnCard(_delay += RewardSpawnDelay);
                }
            }
            var cardDelay = _delay;

            foreach(var reward in _rewardContentProvider.DataProvider)
            {
                if(reward.Card != null)
                {
                    reward.SpawnReward(_delay += RewardSpawnDelay);
                }
            }
            
            // Input comes back after the last card delay, 0.9 in that example, while the rewards
            // still spawn at 1.2, 1.5 and so on.
            yield return new WaitForSeconds(cardDelay);
            
            CardList.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        private void UpdateCard(LevelUpCardViewModel comp, ICard data, int index)
        {
            comp.Card = data;
        }

        private void ResetCard(LevelUpCardViewModel comp, int index)
        {
            comp.Card = null;
        }
    }
}
