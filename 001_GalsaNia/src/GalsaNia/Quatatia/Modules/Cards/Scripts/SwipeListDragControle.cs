/*
 * Takes the SetSwipeListLocked message that drag objects send upward and sets the Locked flag on
 * the configured content wrapper.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class SwipeListDragControle : MonoBehaviour
    {
        public SwipeListConfig Config;

        public void SetSwipeListLocked(bool locked)
        {
            if (Config != null)
            {
                Config.ContentWrapper.Locked = locked;
            }
        }
    }
}
