/*
 * Shows the player's achievements in a swipe list, switching between unfinished and finished
 * views, with a bar for overall finished progress. Init reads the achievements from the manager.
 * If none are loaded yet, it shows a placeholder and waits for AchievementsInitializedMessage.
 * InitPage opens the first page, or the card of the achievement in the window action, once both
 * LateInit has run and data exists, whichever comes last. The content provider calls
 * UpdateAchievement and ResetCard to bind or clear each card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Achievements.ViewModels;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.Modules.Achievements.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Achievements.Scripts
{
	public class AchievementWindow : BaseWindow<AchievementWindowAction>
	{
		private ILocalization _loca;
		private IAchievementManager _manager;
		private IEnumerable<IUserAchievement> _userAchievements;
		/// <summary>
		/// Pages the current data set through SwipeListConfig and hands each visible card to
		/// UpdateAchievement or ResetCard.
		/// </summary>
		private SwipeListContentProvider<UserAchievementViewModel, IUserAchievement> _pageContentProvider;

		public SwipeListConfig SwipeListConfig;
		public Text Title;
		public ProgressBar FinishedProgress;

		public GameObject RealContent;
		public GameObject PlaceholderContent;

		private int _findId;
		private MessageSubscriptionToken _initializedToken;
		private bool _lateInitDone;

		public override void OnAwake()
		{
			base.OnAwake();
			
			if (_pageContentProvider == null)
			{
				_pageContentProvider = new SwipeListContentProvider<UserAchievementViewModel, IUserAchievement>(SwipeListConfig)
					{
						UpdateDelegate = UpdateAchievement,
						ResetDelegate = ResetCard
					};
			}
		}

		protected override void registerServices()
		{
			base.registerServices();
			_manager = _serviceLocator.GetService<IAchievementManager>();
			_loca = _serviceLocator.GetService<ILocalization>();
		}

		protected override void Init()
		{
			base.Init();
			_userAchievements = _manager.GetUserAchievements();
			
			// Null means the manager has not loaded achievements yet, so the placeholder stays
			// until the message arrives.
			if (_userAchievements != null)
			{
				RealContent.gameObject.SetActive(true);
				PlaceholderContent.gameObject.SetActive(false);
				ShowIncompleted();
				RefreshProgress();
			}
			else
			{
				RealContent.gameObject.SetActive(false);
				PlaceholderContent.gameObject.SetActive(true);
				_initializedToken = _bus.Subscribe<AchievementsInitializedMessage>(OnAchievementsInitialized);
			}
		}

		protected override void DeInit()
		{
			base.DeInit();
			// Drops the subscription if the window closes while still waiting for data.
			if (_initializedToken != null)
			{
				_bus.Unsubscribe(_initializedToken);
				_initializedToken = null;
			}
		}

		protected override void LateInit()
		{
			base.LateInit();
			
			if (_userAchievements != null)
			{
				InitPage();	
			}

			_lateInitDone = true;
		}

		private void OnAchievementsInitialized(AchievementsInitializedMessage msg)
		{
			
			_userAchievements = _manager.GetUserAchievements();
			RealContent.gameObject.SetActive(true);
			PlaceholderContent.gameObject.SetActive(false);
			ShowIncompleted();
			RefreshProgress();
			
			// If LateInit has not run yet, it will find the data now set and open the page itself,
			// so InitPage runs only once.
			if (_lateInitDone)
			{
				InitPage();
			}
			 
			// The message is needed only once, so the token is released here.
			_bus.Unsubscribe(_initializedToken);
			_initializedToken = null;
		}

		private void InitPage()
		{
			if (_windowAction != null && _windowAction.Achievement != null)
			{
				StartCoroutine(ShowAchievement(_windowAction.Achievement));
			}else{
				StartCoroutine(ShowPage(0));
			}
		}
		
		IEnumerator ShowPage(int pageNum) 
		{
			// Defers the jump to the end of the current frame, after the data set in
			// ShowIncompleted has been handed to the provider.
			yield return new WaitForEndOfFrame();
			_pageContentProvider.JumpToPage(pageNum);
		}
		
		IEnumerator ShowAchievement(IUserAchievement achievement)
		{
			_findId = achievement.Id;
			yield return new WaitForEndOfFrame();
			_pageContentProvider.JumpToItem(FindData);
		}
		
		/// <summary>
		/// Predicate for JumpToItem that matches the card whose Id equals the Id of the achievement
		/// in the window action.
		/// </summary>
		public bool FindData(IUserAchievement data)
		{
			return data.Id == _windowAction.Achievement.Id;
		}

		public void ShowCompleted()
		{
			if (_userAchievements != null)
			{
				var finishedData = _userAchievements.Where(a => a.IsFinished());
				// Newest completion first.
				finishedData = finishedData.OrderByDescending(ach => ach.Finished);

				_pageContentProvider.UpdateData(finishedData);
				SwipeListConfig.UpdateDataProvider(_pageContentProvider);
			}

			Title.text = _loca.GetString("achievements_window_title_finished");
		}

		public void ShowIncompleted()
		{
			if (_userAchievements != null)
			{
				var unfinishedData = _userAchievements.Where(a => !a.IsFinished());

				// Just show the next level of each achievement in case they're unfinished
				// e.g. if basic trader level 1 is done, basic trader level 2 should be next
				var filteredData = new List<IUserAchievement>();
				// Keeps one entry per template Name, the one with the lowest Quality. For example,
				// with unfinished qualities 2 and 1 of one name, 2 is added first and then
				// replaced by 1.
				foreach (var ach in unfinishedData)
				{
					bool foundInFiltered = false;
					foreach (var existingAch in filteredData)
					{
						if (existingAch.Template.Name == ach.Template.Name)
						{
							if (ach.Template.Quality < existingAch.Template.Quality)
							{
								// The list is changed inside its own foreach, which works only
								// because the break below leaves that loop straight after.
								filteredData.Remove(existingAch);
								filteredData.Add(ach);
							}

							foundInFiltered = true;
							break;
						}
					}
					if (!foundInFiltered)
					{
						filteredData.Add(ach);
					}
				}

				// Sort by task Progress
				filteredData = filteredData.OrderByDescending(ach => ach.Task.ProgressPercent).ToList();

				_pageContentProvider.UpdateData(filteredData);
				SwipeListConfig.UpdateDataProvider(_pageContentProvider);
			}

			Title.text =_loca.GetString("achievements_window_title_unfinished");
		}

		public void OnStatisticsTabClicked(Toggle t)
		{
			// Only a toggle switching on publishes the navigation to StatisticsWindow.
			if (t.isOn)
			{
				_bus.Publish(new Navigate(this, typeof(StatisticsWindow), NavigateAction.Show));
			}
		}

		private void RefreshProgress()
		{
			if (FinishedProgress != null)
			{
				// For example, 3 finished of 10 sets MaxAmount 10 and CurrentAmount 3, and passes
				// "3" and "10" as the progressTmp and targetTmp values.
				float finished = _userAchievements.Where(a => a.IsFinished()).Count();
				float all = _userAchievements.Count();
				
				FinishedProgress.MaxAmount = all;
				FinishedProgress.CurrentAmount = finished;
				FinishedProgress.ProgressLabel = _loca.GetString("user_achievement_view_model_progress", "progressTmp",finished +"","targetTmp",all+"");
			}
		}

		private void UpdateAchievement(UserAchievementViewModel vm, IUserAchievement data, int index)
		{
			// Setting Achievement makes the card refresh itself, and the null from ResetCard shows
			// its empty state.
			vm.Achievement = data;
		}

		private void ResetCard(UserAchievementViewModel vm, int index)
		{
			vm.Achievement = null;
		}
	}
}
