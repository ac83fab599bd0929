/*
 * Shows text from a pluggable provider in a UI Text, activating its own GameObject only when that
 * text is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Quatatia.Info {
	public class InfoComponent : MonoBehaviour {
        
		public Text InfoText;
        public IInfoProvider InfoProvider {
            get; set;
        }
        public void Show() {
            if (InfoProvider != null) {
                var info = InfoProvider.GetInfo();
                InfoText.text = info;
                // Null or empty text is still written to InfoText, but the object is not
                // deactivated here, so it keeps its current state.
                if (info != null && info != string.Empty) {
					gameObject.SetActive(true);
                }
            }
        }

        public void Hide() {
			gameObject.SetActive(false);
		}
	}
}
