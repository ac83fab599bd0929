/*
 * Shows one friend slot in a trade partner picker. Setting Friend or Selected redraws the slot at
 * once, and a null friend shows the empty state with the button disabled. Select uses Unity's
 * SendMessageUpwards to pass this slot as "SelectTradePartner" to components on this object and
 * its ancestors. It does so only when trading with the friend is possible, so a handler above
 * decides the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Friends;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeFriendViewModel : ViewModelBehavior
    {
        public GameObject Occupied;
        public GameObject Empty;
        public GameObject SelectedSprite;
        public Text Name;
        public Text Level;
        public AvatarViewModel Avatar;
        public Button Button;

        private bool selected;
        private IFriend _friend;

        /// <summary>
        /// Every set calls Refresh, even when the value has not changed.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                Refresh();
            }
        }

        public IFriend Friend
        {
            get { return _friend; }
            set
            {
                _friend = value;
                Refresh();
            }
        }

        public void Select()
        {
            // Expects Friend to be assigned. Empty slots have their button disabled in Refresh.
            if (Friend.TradingPossible)
                gameObject.SendMessageUpwards("SelectTradePartner", this);
        }

        protected virtual void Refresh()
        {
            if (Friend == null)
            {
                Empty.gameObject.SetActive(true);
                Occupied.gameObject.SetActive(false);
                Button.interactable = false;
                // Returns early, so the name, level, avatar and highlight keep their last values,
                // hidden under the Occupied object.
                return;
            }
            // Interactivity follows TradingPossible, the same condition Select checks.
            Button.interactable = Friend.TradingPossible;
            Empty.gameObject.SetActive(false);
            Occupied.gameObject.SetActive(true);

            Name.text = Friend.Name;
            if (Avatar != null) {
                Avatar.AvatarId = Friend.AvatarId;
            }
            Level.text = Friend.Level.ToString();
            SelectedSprite.SetActive(selected);
        }

    }
}
