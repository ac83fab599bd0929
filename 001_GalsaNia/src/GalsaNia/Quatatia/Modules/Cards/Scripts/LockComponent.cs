/*
 * Shows a lock overlay with the required level while locked and hides its whole game object
 * otherwise; setting Locked or MinLevel re-applies this at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts {
	public class LockComponent : ViewModelBehavior {	
		public Text LevelLabel;
		public Image LockIcon;

		private int _minLevel;
		private bool _locked;

		private void Refresh() {
			if (Locked) {
				LevelLabel.text = _minLevel.ToString();
				gameObject.SetActive(true);
			}
			else {
				gameObject.SetActive(false);
			}
		}

		public bool Locked {
			get {
				return _locked; 
			}
			set {
				_locked = value;
                Refresh();
			}
		}

		public bool MayUnlock { get; set; }

		public int MinLevel {
			get {
				return _minLevel; 
			}
			set {
				_minLevel = value;
				Refresh();
			}
		}
	}
}
