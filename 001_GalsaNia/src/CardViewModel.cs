/*
 * Binds one ICard to the widgets of a card tile, most of which are optional Inspector references
 * that the code skips when they are null. Assigning Card stores the card's name in BaseName and
 * runs Refresh. Refresh either shows an empty slot or fills the title, lock state, image or
 * animated preview, count, rarity, price, space and roommate labels from the card and its card
 * infos. Localization and user level services come from ServiceLocator on first need and are then
 * kept. Selection lives in the Toggle, the highlight lives in an Animator bool, and Update adds a
 * swipe-list suffix to BaseName one frame after IsActiveInSwipeList changes.
 */
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Assets.Quatatia.Modules.Cards.Scripts;
using Galsania.Quatatia.Modules.Bulldozer;
using System;
using GalsaNia.Quatatia.Rendering;

public class CardViewModel : ViewModelBehavior {
    public Text Title;

    public Toggle Toggle;

    public Image Background;

    public PriceDisplayConfig CurrencyLabel;

    public AmountLabel Count;

    public Text Rarity;

    public CardShopDetails Details;

    public Text RandomCardDescription;

    public Text EnclosureSpace;

    public Text MaxMates;

    public Animator SelectionAnimation;

    public LockComponent Lock;

    public GameObject NewLabel;

    public GameObject InPark;

    public GameObject StateOccupied;

    public GameObject StateEmpty;

    public GameObject Visual;

    public SetAnimatorUI SetAnimatorUI;
    public SetAnimatorUI SetAnimatorUIBaby; //baby
    public PlantPreviewController PlantPreviewController;
    public GameObject PlantBackground;


    [HideInInspector]
    private bool _activeInSwipeList;

    private bool _activeChanged;



    protected ILocalization Localizer;

    private IUserLevelProvider _levelProvider;

    private ICard _card;

    public string BaseName;

    public CardViewModel() {
    }

    /// <summary>
    /// Setting this only flags the change; Update rebuilds BaseName with the _active or _inactive
    /// suffix on its next run.
    /// </summary>
    public bool IsActiveInSwipeList {
        get {
            return this._activeInSwipeList;
        }
        set {
            this._activeInSwipeList = value;
            this._activeChanged = true;
        }
    }

    /// <summary>
    /// Computed in Refresh: true when the card is not manually unlocked and either has no price or
    /// needs a higher level than the user has.
    /// </summary>
    public bool Locked {
        get;
        private set;
    }

    public bool MayUnlock {
        get;
        set;
    }

    /// <summary>
    /// Reads and writes Toggle.isOn; without a Toggle it reads false and ignores writes.
    /// </summary>
    public bool Selected {
        get {
            return this.Toggle != null ? this.Toggle.isOn : false;
        }
        set {
            if( this.Toggle != null ) {
                this.Toggle.isOn = value;
            }
        }
    }

    public bool Selectable {
        set {
            if( this.Toggle != null ) {
                this.Toggle.enabled = value;
            }
        }
    }

    public bool Interactable
    {
        get
        {
            return Toggle != null ? Toggle.interactable : false;
        }
        set
        {
            if (Toggle != null)
            {
                Toggle.interactable = value;
            }
        }
    }

    /// <summary>
    /// Reads the animator's IsSelected bool only while the Animator is active and enabled,
    /// otherwise false; the setter writes the bool without that check.
    /// </summary>
    public bool IsSelectedForHighlight {
        get {
            return this.SelectionAnimation.isActiveAndEnabled ? SelectionAnimation.GetBool( "IsSelected" ) : false;
        }
        set {
            this.SelectionAnimation.SetBool( "IsSelected", value );
        }
    }

    /// <summary>
    /// Every assignment, even of the same card, resets BaseName to the plain card name (empty for
    /// null) and runs a full Refresh.
    /// </summary>
    public virtual ICard Card {
        get {
            return _card;
        }
        set {
            _card = value;
            BaseName = _card != null ? _card.name : string.Empty;
            Refresh();
        }
    }

    /// <summary>
    /// Rebuilds the whole tile from Card; the steps that follow the empty-card branch assume Card
    /// is non-null.
    /// </summary>
    public virtual void Refresh() {
        if( this.gameObject == null ) {
            return;
        }

        // Empty slot: clear selection and title, then hide content using the first available of
        // StateEmpty/StateOccupied, Visual, or the whole GameObject.
        if( Card == null ) {
            if( Selected ) {
                Selected = false;
            }
            if( Title != null ) {
                Title.text = string.Empty;
            }

            if( StateEmpty != null ) {
                StateOccupied.SetActive( false );
                StateEmpty.SetActive( true );
            } else if( Visual != null ) {
                Visual.SetActive( false );
            } else {
                gameObject.SetActive( false );
            }
            return;
        }

        if( Title != null ) {
            if( Card is VORandomCard ) {
                Title.gameObject.SetActive( false );
            } else {
                Title.gameObject.SetActive( true );
                Title.text = Card.Translation;
            }
        }

        // A part card, other than a booster card or one shown by a gift view, is swapped for the
        // card it redeems into; the assignment runs Refresh again through the setter, and this
        // call then continues with the swapped card.
        if( Card.type == CardType.Part && !( Card is VOBoosterCard ) && !( this is GiftCardViewModel )
            ) {
            Card = ServiceLocator.Instance.GetService<ICardManager>().GetCard( Card.redeemCardId.Value );
        }


        if( this.RandomCardDescription != null ) {
            if( Card is VORandomCard ) {
                this.RandomCardDescription.gameObject.SetActive( true );
                // The localized text uses <br /> tags, which a Unity Text does not render, so they
                // become newlines.
                string text = Loca.Get( "trade_random_animal_text" ).Replace( "<br />", "\n" );

                this.RandomCardDescription.text = text;
            } else {
                this.RandomCardDescription.gameObject.SetActive( false );
            }
        }


        // Mirrors the empty-slot branch, choosing the same container so the occupied state undoes
        // what that branch hid.
        if( StateEmpty != null ) {
            StateOccupied.SetActive( true );
            StateEmpty.SetActive( false );
        } else if( Visual != null ) {
            Visual.SetActive( true );
        } else {
            gameObject.SetActive( true );
        }


        if( InPark != null ) {
            InPark.gameObject.SetActive( false );
        }

        if( NewLabel != null ) {
            NewLabel.gameObject.SetActive( false );
        }

        if( Localizer == null ) {
            Localizer = ServiceLocator.Instance.GetService<ILocalization>();
        }

        if( _levelProvider == null ) {
            _levelProvider = ServiceLocator.Instance.GetService<IUserLevelProvider>();
        }

        // A missing price is only logged; the lock logic below treats a null price as locked.
        if( !( Card is VORandomCard ) && Card.Price == null ) {
            GalsaNia.Core.Utils.Logger.Log( "[Error:r]Price on Card is null: " + Card.Id, LogLevel.Error );
        }
        // Reads ManuallyUnlocked through reflection on the runtime type, so that type must expose
        // a public bool property with this name.
        bool manuallyUnlocked = (bool)Card.GetType().GetProperty("ManuallyUnlocked").GetGetMethod().Invoke(Card, null);
        if( _levelProvider != null ) {
            // Example: MinLevel 12 and user level 10 give Locked; MayUnlock is then true if 12 -
            // 10 = 2 does not exceed the unlock_shop_card_max_level_difference constant.
            Locked = !manuallyUnlocked && ( Card.Price == null || Card.Price.MinLevel > _levelProvider.Level.Level );
            float maxLevelDifference = Const.Get("unlock_shop_card_max_level_difference");
            MayUnlock = Locked && Card.Price != null && Card.Price.MinLevel - _levelProvider.Level.Level <= Const.Get("unlock_shop_card_max_level_difference");
        }

        if( Lock != null ) {
            Lock.Locked = Locked;
            Lock.MayUnlock = MayUnlock;
            // A card with no price is locked above, and has no level to show.
            if( Card.Price != null ) {
                Lock.MinLevel = Card.Price.MinLevel;
            }
        }

        // The true argument includes inactive children, so an image hidden by an earlier Refresh
        // is still found.
        var cardImage = GetComponentsInChildren<CardImage>( true ).FirstOrDefault();
        if( cardImage != null ) {
            if( !( Card is VORandomCard ) ) {
                cardImage.gameObject.SetActive( true );

                if( this.SetAnimatorUI != null ) {
                    cardImage.IsPreview = true;
                }

                // Part cards show the picture of the card they redeem into instead of their own.
                if( Card.HasCardInfo<CardPartInfo>() ) {
                    cardImage.Card = Card.GetCardInfo<CardPartInfo>().RedeemCard;
                } else {
                    cardImage.Card = Card;
                }
            } else {
                cardImage.gameObject.SetActive( false );
            }
        }

        // Only tiles wired with animator, plant preview and plant background pick one of three
        // views: animal animators, plant preview, or the flat card image.
        if ( cardImage != null && this.SetAnimatorUI != null && this.PlantPreviewController !=null && this.PlantBackground != null) {
            if (_card.type == CardType.Animal) 
            {
                this.SetAnimatorUI.gameObject.SetActive(true);
                cardImage.gameObject.SetActive(false);
                this.PlantPreviewController.gameObject.SetActive(false);
                this.PlantBackground.SetActive(false);
                if (this.SetAnimatorUIBaby != null)
                {
                    this.SetAnimatorUIBaby.gameObject.SetActive(true);
                    SetAnimatorUIBaby.Card = _card;
                }

                this.SetAnimatorUI.Card = _card;
            }
            else if(_card.type == CardType.Plant
                && (_card.category != (int)CardPlantCategory.Flower && _card.category != (int)CardPlantCategory.Fruits)
                || (_card.name == "strawberry" || _card.name == "grape"))
            {
                this.SetAnimatorUI.gameObject.SetActive(false);
                if (this.SetAnimatorUIBaby != null)
                {
                    this.SetAnimatorUIBaby.gameObject.SetActive(false);
                }
                cardImage.gameObject.SetActive(false);
                this.PlantPreviewController.gameObject.SetActive(true);
                this.PlantBackground.SetActive(true);
                PlantPreviewController.SetPlantPreview( _card );
            }
            else
            {
                this.SetAnimatorUI.gameObject.SetActive(false);
                if (this.SetAnimatorUIBaby != null)
                {
                    this.SetAnimatorUIBaby.gameObject.SetActive(false);
                }
                cardImage.gameObject.SetActive(true);
                this.PlantPreviewController.gameObject.SetActive(false);
                this.PlantBackground.SetActive(false);
            }
        }

        if( Count != null ) {
            Count.SetAmount( Card.Count );
        }

        if( this.Rarity != null ) {
            if( !( Card is VORandomCard ) ) {
                this.Rarity.transform.parent.gameObject.SetActive( true );
                // Shows the rarity enum's numeric value; rarity must be set here, since .Value on
                // a null rarity throws.
                this.Rarity.text = (int)Card.rarity.Value + string.Empty;
            } else {
                this.Rarity.transform.parent.gameObject.SetActive( false );
            }
        }

        if( Details != null ) {
            Details.Card = Card;
        }

        if( CurrencyLabel != null ) {
            if( !( Card is VORandomCard ) ) {
                CurrencyLabel.gameObject.SetActive( true );
                CurrencyLabel.Price = Card.Price;
            } else {
                CurrencyLabel.gameObject.SetActive( false );
            }
        }
        // Animal, attachment, enclosure and bulldozer cards show a space figure; the info checks
        // run in order, so a later matching info overwrites an earlier one.
        if( this.EnclosureSpace != null ) {
            if( this._card.type == CardType.Animal
                || this._card.type == CardType.Enclosure_Attachment
        	    || this._card.type == CardType.Enclosure 
        	    || this._card.type == CardType.Bulldozer ) {

                this.EnclosureSpace.transform.parent.gameObject.SetActive( true );

                if( this._card.HasCardInfo<AnimalCardInfo>()) {
                    this.EnclosureSpace.text = _card.GetCardInfo<AnimalCardInfo>().RequiredSpace.ToString();     
                }
                if(this._card.HasCardInfo<EnclosureCardInfo>()){
                	this.EnclosureSpace.text = _card.GetCardInfo<EnclosureCardInfo>().FreeSpace.ToString();
                }
                if(this._card.HasCardInfo<BulldozerCardInfo>()){
                    this.EnclosureSpace.text = _card.GetCardInfo<BulldozerCardInfo>().Dimension.ToString();
                }
            } else {
                this.EnclosureSpace.transform.parent.gameObject.SetActive( false ); 
            }
        }
        if( this.MaxMates != null ) {

            //only show max mates for animals, for every other card hide this UI element.
            if( _card.HasCardInfo<AnimalCardInfo>() ) {
                this.MaxMates.transform.parent.gameObject.SetActive( true );
                // The roommate limit comes from the card's template, cast to VOAnimalsTemplate.
                this.MaxMates.text = (ServiceLocator.Instance.GetService<ICardManager>().GetCardTemplate(_card) as VOAnimalsTemplate).max_roommates.ToString();
            } else {
                this.MaxMates.transform.parent.gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Applies a pending IsActiveInSwipeList change once per change; for a card named "lion" marked
    /// active, BaseName becomes "lion_active".
    /// </summary>
    private void Update() {
        if( this._activeChanged ) {
            BaseName = _card != null ? _card.name + ( IsActiveInSwipeList ? "_active" : "_inactive" ) : string.Empty;
            this._activeChanged = false;
        }
    }

    public void Activate() {

    }

    /// <summary>
    /// Updates only the count label, without the full Refresh; Card must be set when Count is
    /// wired.
    /// </summary>
    public void RefreshCount() {
        if( Count != null ) {
            Count.SetAmount( Card.Count );
        }
    }
}
