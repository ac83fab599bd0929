/*
 * Drives the scene side of the active tutorial. It takes the tutorial from the tutorial manager
 * and rebuilds the UI in one Refresh pass on each progress or text change. That pass shows or
 * hides the step's hint, parks every pointer and resets the recorded flags. It then disables
 * everything except the step's listed buttons and writes the flags to the components. The wanted
 * states live in two dictionaries: the enable and disable helpers write them, and only
 * ToggleEnableStates applies them. Pointers are pooled in a list and reused while inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
	public class TutorialProvider : ViewModelBehavior
	{
		private const float RefreshDelay = 0.2f;

		public GameObject Pointer;

		public GameObject PointerContainer;

		public int PointerDepth;

		public GameObject WorldSpaceUI;

		private ITutorialManager _tutorialManager;

		private ITutorial _tutorial;

		private ILocalization _loca;

		/// <summary>
		/// Wanted interactable flag for each Selectable recorded by DisableAll. Entries are never
		/// removed, only reset to true.
		/// </summary>
		private Dictionary<Selectable, bool> _buttonStates;

		/// <summary>
		/// Wanted state for drag objects and scroll views: true means enabled, or unlocked for a
		/// WrappedScrollView.
		/// </summary>
		private Dictionary<Behaviour, bool> _behaviourStates;

		/// <summary>
		/// Pointer pool, where an inactive pointer is free for reuse.
		/// </summary>
		private List<TutorialPointer> _pointerList = new List<TutorialPointer>();

		private IEnumerable<ExcludeFromTutorial> _excluder;

		/// <summary>
		/// Step whose hint was last shown. It is set to empty when the hint is hidden, so the same
		/// step shows its hint again, for example after a pause ends.
		/// </summary>
		private string _currentStepID;

		/// <summary>
		/// Set by the popup's close callback, so the change-name popup is not published again.
		/// </summary>
		private bool _popupClosed;

		private bool _listensToRefresh;

		public bool IsActive
		{
			get
			{
				return _tutorial != null && !_tutorial.Fulfilled;
			}
		}

		protected override void registerServices()
		{
			base.registerServices();
			_tutorialManager = _serviceLocator.GetService<ITutorialManager>();
			_loca = _serviceLocator.GetService<ILocalization>();
		}

		protected override void Init()
		{
			base.Init();
			_buttonStates = new Dictionary<Selectable, bool>();
			_behaviourStates = new Dictionary<Behaviour, bool>();
			// Waits for the manager's initialized message while tutorials are not ready, otherwise
			// loads at once. LoadTutorial does nothing when there is no manager.
			if (_tutorialManager != null && !_tutorialManager.TutorialsInitialized)
			{
				AddSubscribtionForCleanup(_bus.Subscribe<TutorialsInitializedMessage>(OnTutorialsInitialized));
				_listensToRefresh = true;
			}
			else
			{
				LoadTutorial();
			}
			// Disposed on disable, so it is made again on each later enable.
			if (_listensToRefresh)
			{
				AddSubscribtionForCleanup(_bus.Subscribe<RefreshTutorialProviderMessage>(OnRefresh));
			}
		}

		protected override void DeInit()
		{
			base.DeInit();
			if (_tutorial != null)
			{
				_tutorial.OnProgress -= _tutorial_OnProgress;
				_tutorial.OnTextChanged -= _tutorial_OnTextChanged;
			}
			// _tutorial is cleared before ReactivateButtons, so that method takes its no-tutorial
			// branch and marks every TutorialButton under this object active.
			_tutorial = null;
			ReactivateButtons();
		}

		private void LoadTutorial()
		{
			if (!(_tutorialManager == null))
			{
				_tutorial = _tutorialManager.GetActiveTutorial();
				if (_tutorial != null)
				{
					_tutorial.OnProgress += _tutorial_OnProgress;
					_tutorial.OnTextChanged += _tutorial_OnTextChanged;
				}
				Refresh();
			}
		}

		private void OnTutorialsInitialized(TutorialsInitializedMessage msg)
		{
			LoadTutorial();
		}

		private void OnRefresh(RefreshTutorialProviderMessage msg)
		{
			// Only these two states are handled. The "refreshFinished" message that Refresh
			// publishes is ignored, so publishing it does not loop back here.
			if (msg.State == "initRefresh")
			{
				Refresh();
			}
			else if (msg.State == "loadTutorial")
			{
				LoadTutorial();
			}
		}

		public void Refresh()
		{
			// Order matters here. Pointers are parked and all recorded flags reset to true before
			// RefreshButtons disables and re-enables. ToggleEnableStates then writes the result to
			// the components once, at the end.
			RefreshText();
			HidePointer();
			ReactivateButtons();
			if (_tutorial != null && !_tutorial.Fulfilled)
			{
				RefreshButtons(_tutorial.CurrentStep.TutorialButtons);
			}
			ToggleEnableStates();
			_bus.Publish(new RefreshTutorialProviderMessage(this, "refreshFinished"));
			// Resyncs with the manager after the UI pass and moves the event handlers to the newly
			// active tutorial. The pass above still used the previous tutorial.
			ITutorial activeTutorial = _tutorialManager.GetActiveTutorial();
			if (activeTutorial != _tutorial)
			{
				if (_tutorial != null)
				{
					_tutorial.OnProgress -= _tutorial_OnProgress;
					_tutorial.OnTextChanged -= _tutorial_OnTextChanged;
				}
				_tutorial = activeTutorial;
				if (_tutorial != null)
				{
					_tutorial.OnProgress += _tutorial_OnProgress;
					_tutorial.OnTextChanged += _tutorial_OnTextChanged;
				}
			}
			// While on this step with an unvalidated username, every refresh publishes the
			// change-name popup until its close callback sets _popupClosed.
			if (_tutorial != null && _tutorial.CurrentStep.StepID == "tutorial_018_03" && !ServiceLocator.Instance.GetService<ISettingsManager>().Settings.UsernameValidated && !_popupClosed)
			{
				NotificationConfig data = new NotificationConfig(typeof(ChangeUserNameNotification), new NotificationButton[] { new NotificationButton(_loca.GetString("friend_invite_phase_1_further"), OnChangeNameSubmit, true, null, string.Empty) }, new StandardNotificationData
				{
					Title = _loca.GetString("popup_change_name_title"),
					OnClose = OnChangeUserNotificationClosed,
					Content = _loca.GetString("popup_change_user_name_description")
				});
				_bus.Publish(new ShowPopupMessage(this, data));
			}
		}

		private void ToggleEnableStates()
		{
			foreach (KeyValuePair<Selectable, bool> buttonState in _buttonStates)
			{
				// Keys of destroyed objects compare equal to null in Unity and are skipped. A
				// component is written only when its value differs.
				if (!(buttonState.Key == null) && buttonState.Key.interactable != buttonState.Value)
				{
					buttonState.Key.interactable = buttonState.Value;
				}
			}
			foreach (KeyValuePair<Behaviour, bool> behaviourState in _behaviourStates)
			{
				if (!(behaviourState.Key == null))
				{
					// Scroll views are locked rather than disabled, so false locks them and true
					// unlocks them.
					if (behaviourState.Key is WrappedScrollView)
					{
						(behaviourState.Key as WrappedScrollView).Locked = !behaviourState.Value;
					}
					else if (behaviourState.Key.enabled != behaviourState.Value)
					{
						behaviourState.Key.enabled = behaviourState.Value;
					}
				}
			}
		}

		private void RefreshText()
		{
			string headline = string.Empty;
			string hintText = null;
			if (_tutorial != null && !_tutorial.Fulfilled && !_tutorial.Paused)
			{
				// Headline and text are read only when the step changes, so a refresh on the same
				// step leaves hintText null and shows no hint again.
				if (_currentStepID != _tutorial.CurrentStep.StepID)
				{
					_currentStepID = _tutorial.CurrentStep.StepID;
					headline = _loca.GetString(_tutorial.CurrentStep.Headline);
					// A null or empty Text means this step shows no hint.
					if (_tutorial.CurrentStep.Text != null && _tutorial.CurrentStep.Text != string.Empty)
					{
						hintText = _loca.GetString(_tutorial.CurrentStep.Text);
					}
				}
				if (!string.IsNullOrEmpty(hintText))
				{
					HintConfig data = new HintConfig("tutorial_text", hintText, string.Empty, null, HintPriority.Tutorial);
					_bus.Publish(new ShowHintMessage(this, data));
				}
			}
			else
			{
				// With no tutorial, a finished one or a paused one, the tutorial hint is removed
				// and the step memory cleared.
				_bus.Publish(new HideHintMessage(this, "tutorial_text"));
				_currentStepID = string.Empty;
			}
		}

		private void RefreshButtons(IEnumerable<TutorialActiveButton> activeButtons)
		{
			// With KeepButtonsActive or no listed buttons, everything stays usable. Otherwise
			// every selectable is first recorded as disabled.
			if (_tutorial.CurrentStep.KeepButtonsActive || activeButtons == null || activeButtons.Count() == 0)
			{
				ReactivateButtons();
			}
			else if (!_tutorial.CurrentStep.KeepButtonsActive)
			{
				DisableAll();
			}
			// Buttons are searched under this object and under WorldSpaceUI, inactive ones
			// included.
			IEnumerable<TutorialButton> tutorialButtons = GetComponentsInChildren<TutorialButton>(true);
			tutorialButtons = tutorialButtons.Concat(WorldSpaceUI.GetComponentsInChildren<TutorialButton>(true));
			foreach (TutorialButton button in tutorialButtons)
			{
				string buttonSubId = (button.SubId == null) ? string.Empty : ((string)button.SubId.Get());
				// A config matches on Id, and also on SubId unless its SubId is empty. For
				// example, Id "shop" with SubId "" matches every "shop" button, while SubId "3"
				// matches only the one whose SubId yields "3".
				TutorialActiveButton tutorialActiveButton = (activeButtons == null) ? null : activeButtons.FirstOrDefault((TutorialActiveButton b) => b.Id == button.Id && (b.SubId == string.Empty || buttonSubId == b.SubId));
				if (tutorialActiveButton != null)
				{
					button.Active = true;
					EnableAll(button);
					if (tutorialActiveButton.Pointer != null)
					{
						PointTo(button, tutorialActiveButton);
					}
					if (tutorialActiveButton.Animate)
					{
						button.Animate = true;
					}
				}
				else if (tutorialActiveButton == null && !_tutorial.CurrentStep.KeepButtonsActive)
				{
					button.Animate = false;
					button.Active = false;
				}
				// Even when buttons are kept active, ids in InactiveTutorialButtons are switched
				// off. This runs after the reset, so it wins.
				if (_tutorial.CurrentStep.KeepButtonsActive && _tutorial.CurrentStep.InactiveTutorialButtons.Contains(button.Id))
				{
					button.Animate = false;
					button.Active = false;
					DisableAll(button);
				}
			}
		}

		/// <summary>
		/// Only flips entries that are already recorded. A component DisableAll never saw is not
		/// added, so ToggleEnableStates leaves it untouched.
		/// </summary>
		private void EnableAll(TutorialButton button)
		{
			IEnumerable<Selectable> selectables = button.GetComponentsInChildren<Selectable>(true);
			foreach (Selectable selectable in selectables)
			{
				if (_buttonStates.ContainsKey(selectable))
				{
					_buttonStates[selectable] = true;
				}
			}
			IEnumerable<Behaviour> dragObjects = button.gameObject.GetComponentsInChildren<DragObject>(true);
			foreach (Behaviour dragObject in dragObjects)
			{
				if (_behaviourStates.ContainsKey(dragObject))
				{
					_behaviourStates[dragObject] = true;
				}
			}
			IEnumerable<Behaviour> scrollViews = button.gameObject.GetComponentsInChildren<WrappedScrollView>(true);
			foreach (Behaviour scrollView in scrollViews)
			{
				if (_behaviourStates.ContainsKey(scrollView))
				{
					_behaviourStates[scrollView] = true;
				}
			}
		}

		private void ReactivateButtons()
		{
			// Marks the TutorialButtons under this object, not those under WorldSpaceUI, active
			// when there is no tutorial or the step keeps buttons active.
			if (_tutorial == null || (_tutorial.CurrentStep != null && _tutorial.CurrentStep.KeepButtonsActive))
			{
				IEnumerable<TutorialButton> tutorialButtons = GetComponentsInChildren<TutorialButton>(true);
				foreach (TutorialButton tutorialButton in tutorialButtons)
				{
					tutorialButton.Active = true;
				}
			}
			if (_buttonStates != null)
			{
				// Keys are copied to a list so the dictionary is not changed while its own key
				// collection is being enumerated.
				foreach (Selectable selectable in _buttonStates.Keys.ToList())
				{
					_buttonStates[selectable] = true;
				}
			}
			if (_behaviourStates != null)
			{
				foreach (Behaviour behaviour in _behaviourStates.Keys.ToList())
				{
					_behaviourStates[behaviour] = true;
				}
			}
			// Each held excluder runs ActivateComponents once, and then the set is dropped.
			if (_excluder != null)
			{
				foreach (ExcludeFromTutorial exclude in _excluder)
				{
					if (exclude != null)
					{
						exclude.ActivateComponents();
					}
				}
				_excluder = null;
			}
		}

		/// <summary>
		/// Unlike EnableAll, this adds new entries through the indexer.
		/// </summary>
		private void DisableAll(TutorialButton button)
		{
			IEnumerable<Selectable> selectables = button.GetComponentsInChildren<Selectable>(true);
			foreach (Selectable selectable in selectables)
			{
				_buttonStates[selectable] = false;
			}
			IEnumerable<Behaviour> dragObjects = button.gameObject.GetComponentsInChildren<DragObject>(true);
			foreach (Behaviour dragObject in dragObjects)
			{
				_behaviourStates[dragObject] = false;
			}
			IEnumerable<Behaviour> scrollViews = button.gameObject.GetComponentsInChildren<WrappedScrollView>(true);
			foreach (Behaviour scrollView in scrollViews)
			{
				_behaviourStates[scrollView] = false;
			}
		}

		private void DisableAll()
		{
			// Every selectable under this object and WorldSpaceUI is recorded as disabled, unless
			// it has a TutorialAlwaysActiveButton whose Id the step does not list as inactive.
			IEnumerable<Selectable> selectables = GetComponentsInChildren<Selectable>(true);
			selectables = selectables.Concat(WorldSpaceUI.GetComponentsInChildren<Selectable>(true));
			foreach (Selectable selectable in selectables)
			{
				TutorialAlwaysActiveButton alwaysActive = selectable.gameObject.GetComponent<TutorialAlwaysActiveButton>();
				bool active = alwaysActive != null && !_tutorial.CurrentStep.InactiveTutorialButtons.Contains(alwaysActive.Id);
				_buttonStates[selectable] = active;
				if (alwaysActive != null)
				{
					alwaysActive.Active = active;
				}
			}
			// Drag objects and scroll views are searched only under this object. Each is disabled
			// unless its TutorialAlwaysActiveButton is Active; otherwise it keeps the value
			// recorded before.
			IEnumerable<Behaviour> dragObjects = GetComponentsInChildren<DragObject>(true);
			foreach (Behaviour dragObject in dragObjects)
			{
				TutorialAlwaysActiveButton dragObjectAlwaysActive = dragObject.gameObject.GetComponent<TutorialAlwaysActiveButton>();
				if (dragObjectAlwaysActive == null || !dragObjectAlwaysActive.Active)
				{
					_behaviourStates[dragObject] = false;
				}
			}
			IEnumerable<Behaviour> scrollViews = GetComponentsInChildren<WrappedScrollView>(true);
			foreach (Behaviour scrollView in scrollViews)
			{
				TutorialAlwaysActiveButton scrollViewAlwaysActive = scrollView.gameObject.GetComponent<TutorialAlwaysActiveButton>();
				if (scrollViewAlwaysActive == null || !scrollViewAlwaysActive.Active)
				{
					_behaviourStates[scrollView] = false;
				}
			}
		}

		private void PointTo(TutorialButton button, TutorialActiveButton config)
		{
			Toggle toggle = button.GetComponent<Toggle>();
			// A toggle that is already on gets no pointer.
			if (toggle != null && toggle.isOn)
			{
				return;
			}
			TutorialPointer pointer = GetPointer();
			if (pointer != null)
			{
				if (!pointer.gameObject.activeSelf)
				{
					pointer.gameObject.SetActive(true);
				}
				pointer.PointTo(button, config);
			}
		}

		private void HidePointer()
		{
			List<TutorialPointer> list = null;
			// Each live pointer goes back under PointerContainer, is deactivated so GetPointer can
			// reuse it, and stops its target's animation. Destroyed pointers are removed after the
			// loop, because the list cannot change during foreach. This also keeps GetPointer from
			// reading destroyed pointers.
			foreach (TutorialPointer pointer in _pointerList)
			{
				if (pointer != null)
				{
					pointer.transform.SetParent(PointerContainer.transform, false);
					if (pointer.gameObject.activeSelf)
					{
						pointer.gameObject.SetActive(false);
					}
					pointer.TargetButton.Animate = false;
					continue;
				}
				if (list == null)
				{
					list = new List<TutorialPointer>();
				}
				list.Add(pointer);
			}
			if (list == null)
			{
				return;
			}
			foreach (TutorialPointer item in list)
			{
				_pointerList.Remove(item);
			}
		}

		private TutorialPointer GetPointer()
		{
			// Reuses the first inactive pointer. Otherwise it creates one, parents it under the
			// container, leaves it inactive and adds it to the pool for PointTo to activate.
			TutorialPointer tutorialPointer = _pointerList.FirstOrDefault((TutorialPointer each) => !each.gameObject.activeSelf);
			if (tutorialPointer == null)
			{
				tutorialPointer = UnityEngine.Object.Instantiate(Pointer).GetComponent<TutorialPointer>();
				tutorialPointer.transform.SetParent(PointerContainer.transform, false);
				if (tutorialPointer.gameObject.activeSelf)
				{
					tutorialPointer.gameObject.SetActive(false);
				}
				_pointerList.Add(tutorialPointer);
			}
			return tutorialPointer;
		}

		/// <summary>
		/// Progress and text changes both trigger a full Refresh.
		/// </summary>
		private void _tutorial_OnProgress(object sender, TutorialEventArgs args)
		{
			Refresh();
		}

		private void _tutorial_OnTextChanged(object sender, TutorialEventArgs args)
		{
			Refresh();
		}

		public bool ShouldButtonBeEnabled(Button b)
		{
			return true;
		}

		private void OnChangeNameSubmit(INotification notification)
		{
			UserManager userManager = ServiceLocator.Instance.GetService<IUserManager>() as UserManager;
			// The input is trimmed before the name change is requested.
			userManager.ChangeUserName(((ChangeUserNameNotification)notification).Input.text.Trim());
		}

		private void OnChangeUserNotificationClosed(INotification notification)
		{
			_popupClosed = true;
		}
	}
}
