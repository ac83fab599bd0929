/*
 * Shows a card in the shop by extending CardViewModel with shop data. The ShopCard and Card
 * properties keep the wrapped card in step. Refresh sets the in-park flag, the new label, the
 * stack title and the season event currency from the shop card and from services found through the
 * locator.
 */
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;


namespace GalsaNia.Quatatia.Modules.Cards.ViewModels
{    
	public class ShopCardViewModel : CardViewModel
	{
		/// <summary>
		/// Holds n and card information.
		/// </summary>
		public GalsaNia.Quatatia.Modules.Cards.Scripts.AmountLabel StackSize;

	    public CanvasGroup[] CanvasGroups;

        public Text NewsFlagText;

        public GameObject EventCurrencyObject;

	    public Image EventCurrencyIcon;

	    public Text EventCurrencyLabel;

		protected override void registerServices()
		{
			base.registerServices();
		}

		private IUserLevelProvider _userLevelProvider;

		public override void Refresh()
		{
			base.Refresh();
			// Without a shop card, only the base refresh applies.
			if (_shopCard == null)
			{
				return;
			}

			// Resolved lazily on the first refresh that has a shop card, then kept.
			if (_userLevelProvider == null)
			{
				_userLevelProvider = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserLevelProvider>();
			}

			if (InPark != null)
			{
				InPark.SetActive(_shopCard.InPark);
			}

		    if (NewLabel != null)
			{
				// Shown only when the card unlocks exactly at the user's current level. For
				// example, MinLevel 12 with user level 12 shows it; at level 13 it is hidden.
				NewLabel.SetActive(Card.Price.MinLevel == _userLevelProvider.Level.Level);
                
			    if (NewsFlagText != null)
                {
                    NewsFlagText.text = Services.Loca.Get("shop_card_new_text");
			    }
            }

		    StackSize.SetAmount(0);
		    // Stacks of 5 or more replace the title with localized amount text. For example, a
		    // stack of 10 puts "10" in [amount] and the card's translation in [item].
		    if (_shopCard.Card.stack_size >= 5)
		    {
		        Title.text = Services.Loca.Get("shop_card_amount").Replace("[amount]", _shopCard.Card.stack_size.ToString()).Replace("[item]", Card.Translation);
		    }

		    //SeasonEvent
            if(seasonEventManager == null)
                seasonEventManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<SeasonEventManager>();

		    // Event currency is shown only for an event with Id above 0 that gives this card a
		    // positive amount; otherwise its object is hidden.
		    if (seasonEventManager.GetEvent != null && seasonEventManager.GetEvent.Id > 0 && seasonEventManager.GetEventCurrencyForCard(Card.Id) > 0)
		    {
		        EventCurrencyObject.SetActive(true);
                EventCurrencyLabel.text = seasonEventManager.GetEventCurrencyForCard(Card.Id).ToString();
                EventCurrencyIcon.sprite = ImageLoader.TextureToSprite(seasonEventManager.CurrencySprite);
            }
		    else
		    {
		        EventCurrencyObject.SetActive(false);
		    }
		}



		private ShopCard _shopCard;
		public ShopCard ShopCard
		{
			get
			{
				return _shopCard;
			}
			set
			{
				_shopCard = value;
				// Clearing ShopCard clears Card as well.
				Card = _shopCard == null ? null : _shopCard.Card;
			}
		}


		public override ICard Card
		{
			get
			{
				return base.Card;
			}
			set
			{
				// Writes through to the wrapped shop card, so ShopCard.Card and Card stay the same
				// object.
				if (_shopCard != null)
				{
					_shopCard.Card = value;
				}
				base.Card = value;
			}
		}

        private SeasonEventManager seasonEventManager;
	}
}
