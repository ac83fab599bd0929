using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalsaNia.Quatatia.Core.Scripts;
using GalsaNia.Quatatia.Core.Scripts.Types;
using GalsaNia.Quatatia.Core.Scripts.Utils;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    /// <summary>
    /// Empty subclass of CardImage so menu pictures can be told apart by type.
    /// </summary>
    public class ContextMenuImage : CardImage
    {
    }
}
