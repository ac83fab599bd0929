/*
 * Holds a card filter configured in the editor: card types and per-group category lists are set in
 * the inspector, and BuildFilter folds them into one CardFilter. Awake builds the filter eagerly,
 * the Filter getter builds it lazily if it is still null, and the setter may replace it. Start
 * subscribes to LevelCardsReceivedMessage on the message bus.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using UnityEngine;
using GalsaNia.Core.Messages;

public class CardConfigurationComponent : MonoBehaviour
{

    public CardType[] CardTypes;
    public CardPlantCategory[] CardPlantCategories;
    public CardAnimalCategory[] CardAnimalCategories;
    public CardBuildingCategory[] CardBuildingCategories;
    public CardDecorationsCategory[] CardDecorationsCategories;
    public CardGroundCategory[] CardGroundCategories;

    private ICardFilter _filter;
    /// <summary>
    /// Built on first read if Awake has not run or the value was set to null.
    /// </summary>
    public ICardFilter Filter {
        get {
            if( _filter == null ) {
                _filter = BuildFilter ();
            }
            return _filter;
        }
        set {
            _filter = value;
        }
    }




    public int CardCategory { get; set; }
    private void Awake() {
        Filter = BuildFilter ();
    }

    private void Start()
    {
        ServiceLocator.Instance.GetService<IMessageBus> ().Subscribe <LevelCardsReceivedMessage>( OnLevelCardsReceived);
    }

    private void OnLevelCardsReceived( LevelCardsReceivedMessage message ) {
        //INFO: Force Ussage of Messagebus. Panels may be deactivated and do not listen!
    }

    /// <summary>
    /// Each listed type adds its group's categories to one bitmask by OR, and the types themselves
    /// are OR'd into cardType starting from Unknown; e.g. plant categories with values 1 and 4 give
    /// 5. Animal, Enclosure and Enclosure_Object share the animal list, Decoration and Bulldozer
    /// the decoration list, and Ground and Terrain the ground list. Listing two types of one group
    /// ORs the same values twice with no change. Types outside the switch add only to cardType.
    /// </summary>
    private ICardFilter BuildFilter () {
        int cardCategories = 0;
        CardType cardType = CardType.Unknown;
        foreach( CardType type in CardTypes ) {
            switch( type ) {
            case CardType.Plant:
                foreach( CardPlantCategory cat in CardPlantCategories ) {
                    int category = (int)cat;
                    cardCategories |= category;
                }
                break;
            case CardType.Animal:
            case CardType.Enclosure:
            case CardType.Enclosure_Object:
                {
                    foreach( CardAnimalCategory cat in CardAnimalCategories ) {
                        int category = (int)cat;
                        cardCategories |= category;
                    }
                }
                break;
            case CardType.Decoration:
            case CardType.Bulldozer:
                {
                    foreach( CardDecorationsCategory cat in CardDecorationsCategories ) {
                        int category = (int)cat;
                        cardCategories |= category;
                    }
                }
                break;
            case CardType.Building:
                {
                    foreach( CardBuildingCategory cat in CardBuildingCategories ) {
                        int category = (int)cat;
                        cardCategories |= category;
                    }
                }
                break;
            case CardType.Ground:
            case CardType.Terrain:
                {
                    foreach( CardGroundCategory cat in CardGroundCategories ) {
                        int category = (int)cat;
                        cardCategories |= category;
                    }
                }
                break;
            }
            cardType = cardType | type;
        }
        return new CardFilter( cardType, cardCategories );
    }


}
