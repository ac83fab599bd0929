/*
 * A card that renders one user achievement. Assigning Achievement redraws it at once, and null
 * switches to the empty state. Each optional UI element left unassigned is skipped. The title,
 * task, completion date, trophy icon and progress bar each come from the template, the task and
 * the localization service.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Achievements.ViewModels
{
	public class UserAchievementViewModel : ViewModelBehavior
	{
		private ILocalization _loca;

		private IUserAchievement _achievement;
		public IUserAchievement Achievement
		{
			get { return _achievement; }
			// Refresh runs on every assignment, including null, so the window's reset callback
			// clears the card.
			set {
				_achievement = value;
				Refresh();
			}
		}

		public GameObject OccupiedState, EmptyState;
		public Text Title, Task, Finished;
		public Image Trophy;
		public ProgressBar Progress;

		protected override void registerServices()
		{
			base.registerServices();
			_loca = _serviceLocator.GetService<ILocalization>();
		}

		private void Refresh()
		{
			if (_achievement == null)
			{
				OccupiedState.SetActive(false);
				EmptyState.SetActive(true);
				return;
			}

			OccupiedState.SetActive(true);
			EmptyState.SetActive(false);

			if (Title != null)
			{
				// The key is built from the template name, and quality is passed as its number.
				// For example, Name "trader" with Quality 2 looks up "achievement_trader_name"
				// with quality from "achievement_quality_2".
				Title.text = _loca.GetString("achievement_" + _achievement.Template.Name + "_name", "quality", _loca.GetString("achievement_quality_" + (int)_achievement.Template.Quality));
			}

			if (Task != null && _achievement.Task != null)
			{
				Task.text = _loca.GetString(_achievement.Template.TaskName, "amount", _achievement.Task.Target + "");
			}

			if (Finished != null)
			{
				if (_achievement.IsFinished())
				{
					Finished.text =  _loca.GetString("user_achievement_view_model_done", "date",DateUtils.DateString( _achievement.Finished.Value));
				}
				// The date text is set only when finished, and the label is hidden otherwise.
				Finished.gameObject.SetActive(_achievement.IsFinished());
			}

			if (Trophy != null)
			{
				var iconName = AchievementTrophyIcons.Get(_achievement.Template.Quality);
				Trophy.sprite = IconUtils.GetIcon(iconName);
			} 
			if (Progress != null)
			{
				// Progress is shown only while unfinished, from the task's Target and
				// CurrentProgress, with both numbers formatted for the label.
				if (!_achievement.IsFinished())
				{
					Progress.MaxAmount = _achievement.Task.Target;
					Progress.CurrentAmount = _achievement.Task.CurrentProgress;
					Progress.ProgressLabel = _loca.GetString("user_achievement_view_model_progress", "progressTmp",StringUtils.FormatNumber(_achievement.Task.CurrentProgress),"targetTmp",StringUtils.FormatNumber(_achievement.Task.Target));
					Progress.gameObject.SetActive(true);
				}
				else
				{
					Progress.gameObject.SetActive(false);
				}
			}

		}
	}
}
