/*
 * Shows one purchase option. BuyAlternative holds a title, description and icon name, and
 * assigning it to the view model's property copies them into the UI at once. The icon loads from
 * Resources at Sprites/Icons/ plus IconName, for example
 * Sprites/Icons/EnclosureObjects/icon_small_fill, and an unknown path yields a null sprite.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Payment.Scripts{
    public class BuyAlternative{
        public string Title;
        public string Description;
        public string IconName;
    }

    public class BuyAlternativeViewModel : ViewModelBehavior
    {
        public Text Title;
        public Text Description;
        public Image Icon;

        private BuyAlternative _buyAlternative;

		public BuyAlternative BuyAlternative{
			get{ return _buyAlternative; }
			set{
				_buyAlternative = value;
				Refresh();
			}
		}

		private void Refresh(){
			Title.text = _buyAlternative.Title;
			Description.text = _buyAlternative.Description;
            Icon.sprite = Resources.Load<Sprite>("Sprites/Icons/" + _buyAlternative.IconName);
        }
    }
}
