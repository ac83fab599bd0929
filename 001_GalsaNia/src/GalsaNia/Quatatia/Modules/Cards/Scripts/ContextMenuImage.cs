/*
 * Declares ContextMenuImage, a CardImage subtype that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class ContextMenuImage : CardImage
    {
    }
}
