/*
 * Holds a CardRarity value set in the Unity inspector on its game object.
 */
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
    public class CardRarityFilterComponent : MonoBehaviour
    {
        public CardRarity CardRarity;
    }
}
