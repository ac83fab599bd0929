/*
 * Holds one tutorial step: its texts, button lists, a list of actions, rewards and an optional
 * condition that drives the step. Activate executes every action and then activates the condition.
 * Setting Condition wires the condition's progress and fulfilment events to this step. On progress
 * the step calls each action's onProgress and raises OnProgress. On fulfilment it reverts each
 * action, marks itself Fulfilled and raises OnFullfilled. Listeners receive a
 * TutorialStepEventArgs that wraps the step itself.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using UnityEngine;
using GalsaNia.Quatatia.Input.ContextMenu;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class TutorialStep
    {
		public delegate void TutorialStepFullfilled(object sender, TutorialStepEventArgs args);
		public event TutorialStepFullfilled OnFullfilled;

		public delegate void TutorialStepProgressed(object sender, TutorialStepEventArgs args);
		public event TutorialStepProgressed OnProgress;

		public delegate void TutorialStepTextChanged(object sender, TutorialStepEventArgs args);
		public event TutorialStepTextChanged OnTextChanged;
		
		/// <summary>
		/// Actions, Rewards and Condition stay null here; Actions and Rewards must be assigned
		/// before Activate, because a foreach over a null sequence throws NullReferenceException.
		/// </summary>
		public TutorialStep(string stepID, int step, string headline = "", string text = "", bool fulfilled = false)
        {
			StepID = stepID;
			Step = step;
			Fulfilled = fulfilled;

			_headline = headline;
			_text = text;
		}
		
        #region Fields

        //text fields
        string _headline;
		string _text;

		IEnumerable < TutorialActiveButton > _tutorialButtons;
		IEnumerable < string > _inactiveTutorialButtons;

        #region Properties

        //identifier
        public string StepID { get; private set; }
		public int Step{ get; private set; }

		//State: was the tutorial step already fulfilled
		public bool Fulfilled { get; private set; }

		//State: if activated, keeps the buttons visible even if tutorial is finished
		public bool KeepButtonsActive { get; set;}
		
		//action list
		public IEnumerable< TutorialStepAction > Actions{ get; set;}

		//rewarded items
		public IEnumerable<string> Rewards{ get; set;}

        public string Headline
        {
            get
            {
                return _headline;
            }
        }
        public string Text
        {
            get
            {
                return _text;
            }
        }

        public IEnumerable<TutorialActiveButton> TutorialButtons
        {
            get
            {
                return _tutorialButtons;
            }
        }

        public IEnumerable<string> InactiveTutorialButtons
        {
            get
            {
                return _inactiveTutorialButtons;
            }
        }
        #endregion


        #endregion

        #region Methods

        //change text and activate event
        protected void SetTexts(string headline, string text)
        {
            _headline = headline;
            _text = text;
            // The null check lets the text change happen with no subscribers; OnProgress and
            // OnFullfilled are raised the same way.
            if (OnTextChanged != null)
                OnTextChanged(this, new TutorialStepEventArgs(this));
		}

		
		//set tutorial buttons
		public void SetTutorialButtons(IEnumerable<TutorialActiveButton> buttons)
        {
            _tutorialButtons = buttons;
		}

		//set inactive buttons
		public void SetInactiveTutorialButtons(IEnumerable<string> buttons)
        {
            _inactiveTutorialButtons = buttons;
		}

        //complex and generic condition
        private ICondition _condition;

		public virtual ICondition Condition 
		{
			get
			{
				return _condition;
            }
			// The handlers are moved from the old condition to the new one, so a replaced
			// condition can no longer progress or fulfil this step. Assigning null only detaches,
			// and reassigning the same condition leaves exactly one subscription of each handler.
			set
			{
				if (_condition  != null)
                { 
                    _condition.OnProgress -= _condition_OnProgress;
                    _condition.OnFullfilled -= _condition_OnFullfilled;
                }

                _condition = value;

                if (_condition != null)
                {
                    _condition.OnProgress += _condition_OnProgress;
                    _condition.OnFullfilled += _condition_OnFullfilled;
                }
                    

            }
		}

		//activate tutorial Step
		public virtual void Activate()
		{
			MonoBehaviour.print ("[Tutorial] activate step: "+StepID);
			// Actions execute in the order the sequence yields them, before the condition is
			// activated.
			foreach (var action in Actions) 
			{
				action.execute();
			}

			// The condition is activated after the actions run, so a condition that fulfils
			// itself at once reverts them after they have executed.
			if(Condition != null)
				Condition.Activate();

			foreach (var reward in Rewards) 
			{
					
			}

		}
		//send step fulfilled
		protected void StepFulfilled()
		{
			// Actions are reverted before Fulfilled is set and the event is raised, so listeners
			// already see the step's effects undone.
			foreach (var action in Actions) 
			{
				action.revert ();
			}

			Fulfilled = true;
			if (OnFullfilled != null)
				OnFullfilled(this, new TutorialStepEventArgs(this));
		}
		//send step progressed
		protected void StepProgressed()
		{
			// Each action gets onProgress first; only highlight actions react, by refreshing their
			// arrows, and listeners are notified afterwards.
			foreach (var action in Actions) 
			{
				action.onProgress();
			}
				
			if (OnProgress != null)
				OnProgress(this, new TutorialStepEventArgs(this));
		}

		//send step progressed without triggering actions
		protected void SilentStepProgressed()
		{
			// Derived classes can call this to notify listeners without touching the actions;
			// Silent = true in the args marks that case.
			if (OnProgress != null)
				OnProgress(this, new TutorialStepEventArgs(this){Silent = true});
		}

        #region EventHandler

        //method for listening to fulfilled condition
        void _condition_OnFullfilled(object sender, Conditions.ConditionEventArgs args)
        {
			// A fulfilled condition ends the step through the same path as StepFulfilled.
			StepFulfilled();
		}

        //method for default listening to condition progress
        void _condition_OnProgress(object sender, Conditions.ConditionEventArgs args)
        {
            StepProgressed();
        }
        #endregion



        #endregion
    }
}
