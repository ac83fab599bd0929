/*
 * Shows one upgrade stage and drives its button. The slot state comes from the upgrade record: no
 * record is Basic, an unfinished record is Upgrading, a finished one is Complete. SetState then
 * sets visibilities and localized labels. A one-second timer keeps the remaining time up to date.
 * Clicks are passed to the UpgradeComponentViewmodel found in the parents.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Cards.Scripts;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
	public class UpgradeSlotViewModel :ViewModelBehavior
	{
		
		private VOUpgradeTemplate _template;
		private VOUpgrade _upgrade;
		
		private  SlotState _currentState;

		public Text Title;
		public Text DescriptionText;
		public Text ExperienceText;
		public Text ButtonText;
		public Button Button;
		public Image Checkmark;
		public Text Time;
		public GameObject TimeContainer;
		public PriceDisplayConfig Price;
		public LockComponent Lock;
		
		/// <summary>
		/// Set only through Refresh, which derives it from _upgrade.
		/// </summary>
		private enum SlotState
		{
			Basic,
			Upgrading,
			Complete
		}

		private ILocalization _loca;
		private IUserLevelProvider _userlevel;


		public VOUpgrade Upgrade
		{
			get { return _upgrade; }
			set
			{
				_upgrade = value;
				Refresh();
			}
		}

		public VOUpgradeTemplate Template
		{
			get { return _template; }
			set
			{
				_template = value;
				Refresh();
			}
		}

		protected override void Init()
		{
			base.Init();
			StartTimer(1.0f);
		}

		protected override void DeInit()
		{
			base.DeInit();
			StopTimer();
		}
	

		protected override void registerServices()
		{
			base.registerServices();
			_loca = _serviceLocator.GetService<ILocalization>();
			_userlevel = _serviceLocator.GetService<IUserLevelProvider>();
		}

		bool _startable;


		public bool Startable
		{
			get
			{
				return _startable;
			}
			set
			{
				_startable = value;
				RefreshButton();
			}
		}
		

		/// <summary>
		/// Sets all three fields before a single Refresh, where the Upgrade and Template setters
		/// would each refresh.
		/// </summary>
		public void SetData(VOUpgrade upgrade, VOUpgradeTemplate template, bool startable)
		{
			_startable = startable;
			_template = template;
			_upgrade = upgrade;
			Refresh();
		}


		/// <summary>
		/// _template must be set before any refresh, because both the lock check and the labels
		/// read it.
		/// </summary>
		private void Refresh()
		{
			if (_upgrade == null)
			{
				SetState(SlotState.Basic);
			}
			else if (!_upgrade.Finished)
			{
				SetState(SlotState.Upgrading);
			}
			else
			{
				SetState(SlotState.Complete);
			}
		}

		private void RefreshVisibilities()
		{
			Price.SetActive(_currentState == SlotState.Basic);
			// The time stays visible in Basic, where it shows the full duration, and hides only
			// once the upgrade is complete.
			TimeContainer.SetActive(_currentState != SlotState.Complete);
			Checkmark.gameObject.SetActive(_currentState == SlotState.Complete);
			Lock.gameObject.SetActive(UpgradeLocked());
			RefreshButton();
		}

		private void RefreshButton()
		{
			// Hidden when locked or complete, but merely disabled otherwise. Example: a Basic slot
			// that is not startable shows a button that cannot be clicked.
			Button.gameObject.SetActive(!UpgradeLocked() && _currentState != SlotState.Complete);
			Button.enabled = (_currentState == SlotState.Upgrading || (_currentState == SlotState.Basic && _startable));
		}



		/// <summary>
		/// Complete leaves ButtonText and Time as they were, since both are hidden in that state.
		/// </summary>
		private void RefreshLabels()
		{
			Title.text = _loca.GetString(_template.Name + "_name");
			DescriptionText.text = _loca.GetString(_template.Name + "_description");
			switch (_currentState)
			{
				case SlotState.Basic:
					ButtonText.text = _loca.GetString("upgrade_button_enhance");
					Time.text = DateUtils.timeSpanString((float) _template.Upgrade_Duration.TotalSeconds);
					ExperienceText.text = _loca.GetString("upgrade_xp","xp",_template.Upgrade_Xp.ToString());
					break;
				case SlotState.Upgrading:
					// The timer tick updates only Time, so this button text stays until the next
					// Refresh, even after the countdown reaches zero.
					if (UpgradeCompleteable())
					{
						ButtonText.text = _loca.GetString("upgrade_button_finish");
					}
					else
					{
						ButtonText.text = _loca.GetString("upgrade_button_construct");
					}
					RefreshTime();
					ExperienceText.text = _loca.GetString("upgrade_xp","xp",_template.Upgrade_Xp.ToString());
					break;
				case SlotState.Complete:
					ExperienceText.text = _loca.GetString("upgrade_built");
					break;
			}
			Price.Price = _template.Price;
			Lock.LevelLabel.text = _template.Price.MinLevel.ToString();
		}

		/// <summary>
		/// In Basic neither branch matches, so timer ticks keep the duration text set by
		/// RefreshLabels.
		/// </summary>
		private void RefreshTime()
		{
			if (UpgradeCompleteable())
			{
				Time.text = _loca.GetString("upgrade_finished");
			}
			else if (UpgradeRunning())
			{
				Time.text = DateUtils.timeSpanString(_upgrade.Completion_Delta_Time.GetRemainingSeconds());
			}
		}

		private void SetState(SlotState state)
		{
			_currentState = state;
			RefreshVisibilities();
			RefreshLabels();
			
		}

		public void ButtonClicked()
		{
			var viewmodel =  GetComponentInParent<UpgradeComponentViewmodel>();
			switch (_currentState)
			{
				case SlotState.Basic:
					if (viewmodel != null)
						viewmodel.StartUpgrade(_template);
					break;
				case SlotState.Upgrading:
					// Time left means paying to finish early. At zero or below, the upgrade is
					// only marked finished on the client.
					if (_upgrade.Completion_Delta_Time.GetRemainingSeconds() > 0)
					{
						viewmodel.FinishUpgrade(_upgrade);
					}
					else
					{
						viewmodel.CompleteUpgrade(_upgrade);
					}
					break;
				case SlotState.Complete:
					break;
			}

		}

		protected override void OnTimerTick()
		{
			RefreshTime();
		}

		private bool UpgradeRunning()
		{
			// An upgrade without Completion_Delta_Time never counts as running, so it is never
			// completeable either.
			return _upgrade != null && _upgrade.Completion_Delta_Time != null && !_upgrade.Finished;
		}

		private bool UpgradeCompleteable()
		{
			return UpgradeRunning() && _upgrade.Completion_Delta_Time.GetRemainingSeconds() <= 0;
		}	

		private bool UpgradeLocked()
		{
			// Example: MinLevel 5 and user level 4 locks the slot, and at level 5 it unlocks.
			return _template.Price.MinLevel > _userlevel.Level.Level;
		}
	}
}
