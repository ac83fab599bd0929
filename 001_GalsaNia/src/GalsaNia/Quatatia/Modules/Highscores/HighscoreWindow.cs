/*
 * Displays the level and achievement highscore lists in a swipe list with Top 100 and friends
 * toggles. LateInit selects Level and calls RefreshScore, which empties the list and asks
 * IHighscoreManager for data. The answer comes back as a HighscoreRetrievedMessage on the bus.
 * UpdateSwipeList then reads the manager's cached result, picks friend or full entries, and feeds
 * them to the content provider. Toggle and tab handlers either send a new request or re-filter the
 * cached data.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements.Scripts;
using GalsaNia.Quatatia.Modules.Highscores.DataTransfer;
using GalsaNia.Quatatia.Modules.Highscores.Messages;
using GalsaNia.Quatatia.Modules.Highscores.Scripts;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class HighscoreWindow : BaseWindow
    {
        public SwipeListConfig SwipeListConfig;
        public Toggle Top100Toggle;
        public Toggle FriendToggle;
        public Text ScoreTitle;

        /// <summary>
        /// The selected tab; LateInit starts it as Level and only OnHighscoreTypeChanged changes it
        /// afterwards.
        /// </summary>
        private HighscoreType CurrentScoreType;

        /// <summary>
        /// Types whose result has arrived at least once. It is never cleared, so after the first
        /// response a friends-toggle change can re-filter that type's cached data.
        /// </summary>
        private readonly HashSet<HighscoreType> _receivedTypes = new HashSet<HighscoreType>();
        
        private SwipeListContentProvider<HighscoreEntryViewModel, IHighscoreFieldProvider> _pageContentProvider;

        private IHighscoreManager _manager;
        private IUserManager _userManager;

        protected override void Init()
        {
            base.Init();

            AddSubscribtionForCleanup(_bus.Subscribe<HighscoreRetrievedMessage>(OnHighScoreRetrieved));
        }

        public override void OnAwake()
        {
            base.OnAwake();

            // Creating the provider only once makes repeated OnAwake calls reuse the same provider
            // and its list data.
            if (_pageContentProvider == null)
            {
                _pageContentProvider =
                    new SwipeListContentProvider<HighscoreEntryViewModel, IHighscoreFieldProvider>(SwipeListConfig)
                    {
                        UpdateDelegate = UpdateHighscoreEntry, ResetDelegate = ResetCard
                    };
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IHighscoreManager>();
            _userManager = _serviceLocator.GetService<IUserManager>();
        }

        protected override void LateInit()
        {
            // Level is the tab shown first; RefreshScore then clears the list and requests it.
            CurrentScoreType = HighscoreType.Level;
            RefreshScore();
        }

        private void OnHighScoreRetrieved(HighscoreRetrievedMessage msg)
        {
            // The list is rebuilt for the message's type, whichever type is selected, and the
            // entries come from the manager's cached result rather than from the message.
            _receivedTypes.Add(msg.HighscoreType);
            UpdateSwipeList(msg.HighscoreType, FriendToggle.isOn);
        }

        private void UpdateSwipeList(HighscoreType type, bool showFriendScore)
        {
            // A type other than Level or Achievement matches neither case, so UpdateData is not
            // called and the provider keeps its previous data, though the title still changes.
            List<IHighscoreFieldProvider> data = new List<IHighscoreFieldProvider>();
            switch (type)
            {
                case HighscoreType.Level:
                    if (showFriendScore)
                    {
                        var result = _manager.GetHighScoreResult<VOHighscoreLevelEntry>(HighscoreType.Level);
                        // Missing friend entries give an empty list instead of an error.
                        if (result.friendEntries != null)
                        {
                            var tmp = from e in result.friendEntries select e as IHighscoreFieldProvider;
                            data = tmp.ToList();
                        }
                        else
                        {
                            data = new List<IHighscoreFieldProvider>();
                        }
                    }
                    else
                    {
                        // Entries implement IHighscoreFieldProvider through VOHighscoreEntry, so
                        // Cast only changes the static type.
                        data = _manager.GetHighScoreResult<VOHighscoreLevelEntry>(HighscoreType.Level).entries
                            .Cast<IHighscoreFieldProvider>()
                            .ToList();
                    }

                    _pageContentProvider.UpdateData(data);
                    break;
                case HighscoreType.Achievement:
                    if (showFriendScore)
                    {
                        var result = _manager.GetHighScoreResult<VOHighscoreEntry>(HighscoreType.Achievement);
                        if (result.friendEntries != null)
                        {
                            var tmp = from e in result.friendEntries select e as IHighscoreFieldProvider;
                            data = tmp.ToList();
                        }
                        else
                        {
                            data = new List<IHighscoreFieldProvider>();
                        }
                    }
                    else
                    {
                        data = _manager.GetHighScoreResult<VOHighscoreEntry>(HighscoreType.Achievement).entries
                            .Cast<IHighscoreFieldProvider>()
                            .ToList();
                    }

                    _pageContentProvider.UpdateData(data);
                    break;
            }

            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            
            // The title key is built from the type name; for example, HighscoreType.Achievement
            // gives highscore_achievement_title.
            ScoreTitle.text = Loca.Get("highscore_" + type.ToString().ToLower() + "_title");
        }

        private void RefreshScore()
        {
            // The list is emptied first so old rows are not shown while the new request is
            // pending.
            _pageContentProvider.UpdateData(new List<IHighscoreFieldProvider>());
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);

            switch (CurrentScoreType)
            {
                case HighscoreType.Level:
                    // For example, Top 100 on with friends off sends true, while Top 100 on with
                    // friends on sends false.
                    _manager.RetrieveHighscore(Top100Toggle.isOn && !FriendToggle.isOn);
                    break;
                case HighscoreType.Achievement:
                    _manager.RetrieveAchievementHighscore(Top100Toggle.isOn && !FriendToggle.isOn);
                    break;
            }
        }

        public void OnShowFriendScoresChanged()
        {
            // Turning friends on while Top 100 is on needs a new full request, because the cached
            // result may hold only the top list; other changes re-filter the cached data once it
            // has arrived.
            if (Top100Toggle.isOn && FriendToggle.isOn)
            {
                RefreshScore();
            }
            else if (_receivedTypes.Contains(CurrentScoreType))
            {
                UpdateSwipeList(CurrentScoreType, FriendToggle.isOn);
            }
        }

        public void OnTop100Clicked()
        {
            // Any Top 100 change needs new server data, so this handler never just re-filters the
            // cached result.
            RefreshScore();
        }

        public void OnHighscoreTypeChanged(HighscoreTypeComponent type)
        {
            // Clicking the tab that is already shown sends no new request.
            if (type.Type != CurrentScoreType)
            {
                CurrentScoreType = type.Type;
                RefreshScore();
            }
        }

        public void OnStatisticsTabClicked(Toggle t)
        {
            // Only the toggle turning on navigates; the same toggle's off event is ignored.
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this, typeof(StatisticsWindow), NavigateAction.Show));
            }
        }
        
        public void OnAchievementsTabClicked(Toggle t)
        {
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this, typeof(AchievementWindow), NavigateAction.Show));
            }
        }

        private void UpdateHighscoreEntry(HighscoreEntryViewModel vm, IHighscoreFieldProvider data, int index)
        {
            // isOwn is set before HighscoreFieldProvider because that setter refreshes the card
            // immediately and reads isOwn.
            vm.isOwn = _userManager.User.Id == data.UserId;
            vm.HighscoreFieldProvider = data;
        }

        private void ResetCard(HighscoreEntryViewModel vm, int index)
        {
            // A null provider makes the card deactivate itself in its Refresh.
            vm.HighscoreFieldProvider = null;
        }
    }
}
