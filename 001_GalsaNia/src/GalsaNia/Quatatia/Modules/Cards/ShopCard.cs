/*
 * Wraps a card for the shop and checks whether any entity of the current instance's park was built
 * from it. The constructor fetches the entity manager and stores InPark once, so later placements
 * do not change it unless InPark is set again. CountCardInPark scans the same entity type at call
 * time and counts matches by card id. Animals, buildings, decorations and enclosures map to their
 * own entity types, and every other card type is searched among enclosure objects.
 */
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;


namespace GalsaNia.Quatatia.Modules.Cards {
    public class ShopCard {

        private IEntityManager _entities;

        /// <summary>
        /// Needs IInstanceManager to have a current instance at construction, because the park
        /// check runs right away.
        /// </summary>
        public ShopCard( ICard card ) {
            Card = card;
            _entities = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
            InPark = CheckCardInPark();
        }

        public ICard Card {
            get;
            set;
        }

        public bool InPark {
            get;
            set;
        }

        /// <summary>
        /// True when the card is placed in the park or the user holds at least one copy.
        /// </summary>
        public bool IsCollected {
            get {
                return InPark || Card.Count > 0;
            }
        }

        /// <summary>
        /// Counts live park entities whose ParkObjectDataProvider refers to this card id; each
        /// entity of the mapped type must carry that module.
        /// </summary>
        public int CountCardInPark() {


            GameEntityType gameEntityType;
            switch( Card.type ) {
                case CardType.Animal:
                    gameEntityType = GameEntityTypeZoo.ANIMALS;
                break;
                case CardType.Building:
                    gameEntityType = GameEntityTypeZoo.BUILDINGS;
                break;
                case CardType.Decoration:
                    gameEntityType = GameEntityTypeZoo.DECORATIONS;
                break;
                case CardType.Enclosure:
                    gameEntityType = GameEntityTypeZoo.ENCLOSURES;
                break;
                default:
                    gameEntityType = GameEntityTypeZoo.ENCLOSURE_OBJECTS;
                break;
            }

            int countInPark = 0;
            var entities = _entities.GetEntitiesOfType( gameEntityType );
            foreach( var ent in entities ) {
                if( ent.GetModule<ParkObjectDataProvider>().CardId == Card.Id ) {
                    countInPark++;
                }
            }

            return countInPark;
        }

        /// <summary>
        /// Same mapping and match as CountCardInPark, but stops at the first match.
        /// </summary>
        private bool CheckCardInPark() {


            GameEntityType gameEntityType;
            switch( Card.type ) {
                case CardType.Animal:
                    gameEntityType = GameEntityTypeZoo.ANIMALS;
                break;
                case CardType.Building:
                    gameEntityType = GameEntityTypeZoo.BUILDINGS;
                break;
                case CardType.Decoration:
                    gameEntityType = GameEntityTypeZoo.DECORATIONS;
                break;
                case CardType.Enclosure:
                    gameEntityType = GameEntityTypeZoo.ENCLOSURES;
                break;
                default:
                    gameEntityType = GameEntityTypeZoo.ENCLOSURE_OBJECTS;
                break;
            }

            var entities = _entities.GetEntitiesOfType( gameEntityType );
            foreach( var ent in entities ) {
                if( ent.GetModule<ParkObjectDataProvider>().CardId == Card.Id ) {
                    return true;
                }
            }

            return false;
        }
    }
}
