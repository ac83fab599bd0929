using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// Holds the icon that a filter toggle stands for.
    /// </summary>
    public class IconProvider : MonoBehaviour
    {
        public Image Icon;
    }
}
