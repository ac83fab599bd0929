/*
 * Controls a collapsible list of card-filter toggles grouped by a ToggleGroupExpanded. IsOpen
 * drives the Animator's IsOpen parameter when one is active, and otherwise shows or hides the
 * GameObject directly. ActivateFilterButton switches on the toggles whose
 * CardConfigurationComponent lists the filter's card type.
 */
using GalsaNia.Quatatia.Modules.Cards.Messages;
using UnityEngine;
using GalsaNia.Core.Service;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    [RequireComponent(typeof(ToggleGroupExpanded))]
    public class CardFilterList : MonoBehaviour {

        [HideInInspector]
        public bool IsOpen {
            get {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                if (_animator && _animator.isActiveAndEnabled)
                {
                    _animator.SetBool("IsOpen", value);
                }
                else
                {
                    gameObject.SetActive(value);
                }
            }
        }

        private ToggleGroupExpanded _group;

        private Animator _animator;

        private bool _isOpen;


        public void Awake()
        {
            _animator = GetComponent<Animator>();
            _group = GetComponent<ToggleGroupExpanded>();
        }

        /// <summary>
        /// Returns the Image from the IconProvider on the group's active toggle.
        /// </summary>
        public Image GetCurrentSprite()
        {
            Toggle t = _group.ActiveToggle;
            IconProvider icon = t.GetComponent<IconProvider>();
            return icon.Icon;
        }

        /// <summary>
        /// Does nothing and returns false while the list is closed. Otherwise it checks every child
        /// toggle, inactive ones included, for an exact card type match, and returns true even when
        /// none matched.
        /// </summary>
        public bool ActivateFilterButton(ICardFilter filter)
        {
            if (!IsOpen)
                return false;
            foreach (Toggle child in GetComponentsInChildren<Toggle>(true))
            {
                var config = child.GetComponent<CardConfigurationComponent>();
                CardType[] configTypes = config.CardTypes;
                foreach (CardType t in configTypes)
                {
                    if (t == filter.CardType)
                    {
                        child.isOn = true;
                    }
                }
            }
            return true;
        }

    }
}
