/*
 * Shows a level-up card with a delayed spawn animation, a particle effect and a jump to the shop.
 * SpawnCard hides the card at the animation's first frame and reveals it after the delay. Reset
 * jumps straight to the last frame.
 */
using System.Collections;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using UnityEngine;

public class LevelUpCardViewModel : CardViewModel
{
    public Animation SpawnAnimation;
    public ParticleSystem SpawnEffect;
 
    public void SpawnCard(float delay)
    {
        // Samples frame zero and hides the canvas group, so the card stays invisible until the
        // coroutine plays the animation.
        SpawnAnimation.clip.SampleAnimation(SpawnAnimation.gameObject, 0);
        GetComponentInChildren<CanvasGroup>().alpha = 0;
        StartCoroutine(DelayedSpawnCard(delay));
    }

    private IEnumerator DelayedSpawnCard(float delay)
    {
        yield return new WaitForSeconds(delay);
        GetComponentInChildren<CanvasGroup>().alpha = 1;
        SpawnAnimation.Play();
    }

    public void Reset()
    {
        SpawnAnimation.Rewind();
        SpawnAnimation.Stop();
        // Sampling the final frame leaves the card in its finished state.
        SpawnAnimation.clip.SampleAnimation(SpawnAnimation.gameObject, SpawnAnimation.clip.length);
    }

    public void ShowCardEffect(GameObject sender)
    {
        SpawnEffect.Play();
    }

    public void ShowInShop()
    {
        // Does nothing during a tutorial. Otherwise it closes the current popup before opening the
        // shop, filtered to this card's type and category.
        if (!ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Tutorial.ITutorialManager>().InTutorial)
        {
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new CloseCurrentPopupMessage(this));
            var action = new ShopWindowAction()
            {
                Filter = new CardFilter(Card.type, Card.category),
                CardId = Card.Id
            };
            var msg = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(msg);
        }
    }
}
