/*
 * Panel that shows one friend's details and an editable note. Setting Friend keeps the value only
 * if it is a VOFriend, then redraws the labels, the avatar and eight statistic texts. OnSaveNote
 * sends the note through IFriendsManager.UpdateNote and sets a lock. Any FriendNoteChangedMessage
 * clears that lock and redraws the panel. UpdateSaveButton enables saving only when a friend is
 * set, no save is pending, the field differs from the stored note and the placeholder is hidden.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Logger = GalsaNia.Core.Utils.Logger;
using LogLevel = GalsaNia.Core.Utils.LogLevel;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendDetails : ViewModelBehavior
    {
        public Text SubTitle;
        public Text Level;
        public Text Size;
        public InputField Note;
        public AvatarViewModel Avatar;
        public Button SaveNoteButton;
        public List<Text> FriendStatsTexts;

        private VOFriend _friend;
        private ILocalization _loca;
        private IFriendsManager _manager;
        private global::GalsaNia.Quatatia.Modules.Cards.ICardManager _cards;
        private bool _noteFieldBlocked = false;

        public IFriend Friend
        {
            get { return _friend; }
            set
            {
                // A value that is not a VOFriend becomes null through "as", so Friend reads back
                // null and Refresh returns early.
                _friend = value as VOFriend;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
            _manager = _serviceLocator.GetService<IFriendsManager>();
            _cards = _serviceLocator.GetService<Cards.ICardManager>();

            // The message content is not checked; any note change clears the pending-save lock.
            _bus.Subscribe<FriendNoteChangedMessage>(OnFriendNoteChanged);
        }

        protected override void Init()
        {
            base.Init();
            Refresh();
        }

        private void OnFriendNoteChanged(FriendNoteChangedMessage m)
        {
            _noteFieldBlocked = false;
            Refresh();
        }

        public void OnSaveNote()
        {
            // Unity's InputField shows its placeholder only while the text is empty, so an emptied
            // note is not sent from here.
            if (Friend != null && Friend.Note != Note.text && !Note.placeholder.enabled)
            {
                _manager.UpdateNote(Friend.Id, !Note.placeholder.enabled ? Note.text : string.Empty);
                UpdateSaveButton();
                // Keeps further saves blocked until OnFriendNoteChanged clears the flag.
                _noteFieldBlocked = true;
            }
        }

        public void OnNoteChanged()
        {
            UpdateSaveButton();
        }

        private void Refresh()
        {
            if(Friend == null)
                return;

            SubTitle.text = _loca.GetString("friends_info_head") + " " + Friend.Name;
            SubTitle.alignment = TextAnchor.UpperLeft;
            Level.text = _loca.GetString("friend_info_custom_component_level") + Friend.Level;
            // Farmsize becomes a string and fills the "farmsize" placeholder of the localized
            // text.
            Size.text = _loca.GetString("statistics_farm_label", "farmsize", Friend.Farmsize + "");
            // A null note is shown as an empty field.
            Note.text = Friend.Note == null ? string.Empty : Friend.Note;
            Avatar.AvatarId = Friend.AvatarId;

            RefreshStats();

            Logger.Log("friends cardId: " + Friend.AvatarId, LogLevel.Info);
            UpdateSaveButton();
        }

        private void RefreshStats()
        {
            // Index order must match FriendStatsTexts: index 0 shows buildings, 1 shows animals,
            // and so on up to index 7 for markets.
            int[] friendStats = {
                _friend.current_buildings,
                _friend.current_animals,
                _friend.breeded_animals,
                _friend.breeded_animals_level10,
                _friend.achievements,
                _friend.produced,
                _friend.employees,
                _friend.markets
            };

            // With fewer bound texts, only a warning is logged, and the loop below fills just the
            // texts that exist.
            if (FriendStatsTexts.Count < friendStats.Length) Logger.Log("You did not bind enough 'Text' for all FriendStats", LogLevel.Warning);

            for (int i = 0; i < FriendStatsTexts.Count; i++)
            {
                FriendStatsTexts[i].text = friendStats[i].ToString();
            }
        }

        private void UpdateSaveButton()
        {
            SaveNoteButton.interactable = (!_noteFieldBlocked && this.Friend != null && Friend.Note != Note.text && !Note.placeholder.enabled);
        }

    }
}
