/*
 * Setting Entry redraws the line at once: both the name and the mark come from the new entry.
 * Revealed only switches the mark on and leaves the stored entry unchanged, so setting Entry later
 * redraws the mark from the entry's own flag. Either UI reference may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    /// <summary>
    /// One line of the pack's card list: the card's name, marked once the card is revealed.
    /// </summary>
    public class BoosterListEntryViewModel : MonoBehaviour
    {
        public Text Name;
        public GameObject RevealedMark;

        private VOBoosterListEntry _entry;

        public VOBoosterListEntry Entry
        {
            get { return _entry; }
            set
            {
                _entry = value;
                if (Name != null)
                {
                    // A missing entry or card leaves the name blank.
                    Name.text = _entry != null && _entry.Card != null ? _entry.Card.Translation : string.Empty;
                }
                if (RevealedMark != null)
                {
                    RevealedMark.SetActive(_entry != null && _entry.Revealed);
                }
            }
        }

        public void Revealed()
        {
            if (RevealedMark != null)
            {
                RevealedMark.SetActive(true);
            }
        }
    }
}
