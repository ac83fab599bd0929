/*
 * Shows one PopupDisplayData row: assigning Data refreshes the view, hiding the whole object for
 * null data and otherwise filling the icon, value and description that are wired up.
 */
using System;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PopupDisplayViewModel : ViewModelBehavior
    {
        public Image Icon;
        public Text Value;
        public Text Description;

        private PopupDisplayData _data;

        public PopupDisplayData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            if (_data == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            if (Icon != null)
            {
                string icon = null;
                // Only Money, Premium and Xp have an icon; BreedingChance and Achievement leave
                // icon null, which hides the Image below.
                switch (_data.ValueType)
                {
                    case PopupDisplayData.ValueTypes.Money:
                        icon = NotificationIcons.MONEY;
                        break;
                    case PopupDisplayData.ValueTypes.Premium:
                        icon = NotificationIcons.PREMIUM;
                        break;
                    case PopupDisplayData.ValueTypes.Xp:
                        icon = NotificationIcons.EXPERIENCE;
                        break;
                }

                if (icon != null)
                {
                    Icon.gameObject.SetActive(true);
                    Icon.sprite = IconUtils.GetIcon(icon);
                }
                else
                {
                    Icon.gameObject.SetActive(false);
                }                
            }

            // Each label is optional, so a prefab can leave any of them unassigned.
            if (Value != null)
            {
                Value.text = _data.Value;
            }

            if (Description != null)
            {
                Description.text = _data.Description;
            }
        }
    }
}
