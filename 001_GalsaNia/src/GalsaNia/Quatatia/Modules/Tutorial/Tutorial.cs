/*
 * Runs one tutorial as a sequence of steps ordered by Step. After SetTutorialSteps and Activate,
 * it follows the first unfulfilled step, listens to that step's events and moves on when the step
 * is fulfilled. Step events are passed on as the tutorial's own events. Once no unfulfilled step
 * remains, the tutorial marks itself fulfilled and raises OnFinish.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class Tutorial : ITutorial
	{
		public const string WATER_PLANTS = "tutorial_013";

		public const string EXPAND_PARK = "tutorial_024";

		public const string HARVEST = "tutorial_013";

		public const string CUSTOMER_WISH = "tutorial_019";

		public TutorialStep CurrentStep { get; private set; }

		public IEnumerable<TutorialFulfilledAction> FulfilledActions { get; private set; }

		private IEnumerable<TutorialStep> _steps;

		private bool _activated;

		public IEnumerable<string> Rewards
		{
			get
			{
				// Collects the rewards of every step, in step order.
				List<string> list = new List<string>();
				foreach (TutorialStep step in _steps)
				{
					list.AddRange(step.Rewards);
				}
				return list;
			}
		}

		public string Name { get; private set; }

		public bool Fulfilled { get; set; }

		public bool IsActive
		{
			get
			{
				// True only once at least one step is fulfilled and the tutorial is not. A
				// tutorial still on its first step reports false.
				return _steps.Any((TutorialStep e) => e.Fulfilled) && !Fulfilled;
			}
		}

		public bool Paused
		{
			get
			{
				// Paused when there is no current step or its Text is exactly empty. A null Text
				// does not count as paused.
				return !(CurrentStep != null && CurrentStep.Text != string.Empty);
			}
		}

		public event TutorialProgressed OnProgress;

		public event TutorialStepFulfilled OnStepFulfilled;

		public event TutorialStepProgressed OnStepProgressed;

		public event TutorialFinished OnFinish;

		public event TutorialTextChanged OnTextChanged;

		public Tutorial(string type, bool fulfilled)
		{
			Name = type;
			Fulfilled = fulfilled;
		}

		public void SetFulfilledActions(IEnumerable<TutorialFulfilledAction> actions)
		{
			FulfilledActions = actions;
		}

		public void SetTutorialSteps(IEnumerable<TutorialStep> tutorialSteps)
		{
			// OrderBy is lazy, so the order is worked out again on each enumeration. Steps with
			// equal Step keep their input order.
			_steps = tutorialSteps.OrderBy((TutorialStep step) => step.Step);
		}

		public void Activate()
		{
			// The flag keeps repeated calls from subscribing to a step twice.
			if (!_activated)
			{
				_activated = true;
				LoadNextStep();
			}
		}

		public void DeActivate()
		{
			if (_activated)
			{
				// Unhooks and clears the current step. A later Activate resumes at the first
				// unfulfilled step.
				_activated = false;
				if (CurrentStep != null)
				{
					CurrentStep.OnProgress -= StepProgressed;
					CurrentStep.OnFullfilled -= StepFulfilled;
					CurrentStep.OnTextChanged -= StepTextChanged;
					CurrentStep = null;
				}
			}
		}

		private void LoadNextStep()
		{
			TutorialStep tutorialStep = _steps.FirstOrDefault((TutorialStep each) => !each.Fulfilled);
			// The old step is unhooked before switching, so it can no longer drive this tutorial.
			if (CurrentStep != null)
			{
				CurrentStep.OnProgress -= StepProgressed;
				CurrentStep.OnFullfilled -= StepFulfilled;
				CurrentStep.OnTextChanged -= StepTextChanged;
			}
			CurrentStep = tutorialStep;
			if (tutorialStep == null)
			{
				TutorialFulfilled();
			}
			else
			{
				// Handlers are attached before Activate, so events the step raises while
				// activating are caught.
				tutorialStep.OnProgress += StepProgressed;
				tutorialStep.OnFullfilled += StepFulfilled;
				tutorialStep.OnTextChanged += StepTextChanged;
				tutorialStep.Activate();
			}
			// OnProgress fires after the switch, and after OnFinish when the last step has ended.
			if (this.OnProgress != null)
			{
				this.OnProgress(this, new TutorialEventArgs(this, null));
			}
		}

		private void TutorialFulfilled()
		{
			Fulfilled = true;
			if (this.OnFinish != null)
			{
				this.OnFinish(this, new TutorialEventArgs(this, null));
			}
		}

		private void StepFulfilled(object sender, TutorialStepEventArgs args)
		{
			if (this.OnStepFulfilled != null)
			{
				this.OnStepFulfilled(this, new TutorialEventArgs(this, args.Step));
			}
			Logger.Log("TutStepDone: " + args.Step.StepID, LogLevel.Info);
			// Listeners see OnStepFulfilled before the next step is loaded.
			LoadNextStep();
		}

		private void StepProgressed(object sender, TutorialStepEventArgs args)
		{
			if (this.OnProgress != null)
			{
				this.OnProgress(this, new TutorialEventArgs(this, null));
			}
			// Silent progress still raises OnProgress but not OnStepProgressed.
			if (!args.Silent && this.OnStepProgressed != null)
			{
				this.OnStepProgressed(this, new TutorialEventArgs(this, args.Step));
			}
		}

		private void StepTextChanged(object sender, TutorialStepEventArgs args)
		{
			if (this.OnTextChanged != null)
			{
				this.OnTextChanged(this, new TutorialEventArgs(this, args.Step));
			}
		}
	}
}
