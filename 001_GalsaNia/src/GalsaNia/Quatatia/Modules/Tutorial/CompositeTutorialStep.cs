/*
 * Tutorial step that runs its child steps one at a time, in ascending Step order. Activate loads
 * the first child that is not yet fulfilled, copies its buttons and texts onto this step, listens
 * to its progress and fulfilment events, and activates it. Each fulfilment moves on to the next
 * unfulfilled child, and when none is left, this step reports itself fulfilled. SetTutorialSteps
 * must be called before Activate.
 */
using GalsaNia.Core.Utils;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial 
{
    public class CompositeTutorialStep : TutorialStep
    {
        public IEnumerable<TutorialStep> Steps
        {
            get;
            private set;
        }

        public CompositeTutorialStep(int step) : base(string.Empty, step, string.Empty, string.Empty, false)
        { 
        }

        public void SetTutorialSteps(IEnumerable<TutorialStep> steps)
        { 
            // OrderBy is deferred, so each read of Steps sorts the given sequence again and sees
            // its current contents.
            Steps = steps.OrderBy(each => each.Step);
        }
        
        private TutorialStep _currentStep;

        public override GalsaNia.Quatatia.Modules.Tutorial.Conditions.ICondition Condition
        {
            get
            {
                // Has no condition of its own, and the setter ignores values.
                return null;
            }
            set
            {
            }
        }

        public override void Activate()
        {
            LoadNextStep();
        }

        private void LoadNextStep()
        {
            if (_currentStep != null)
            {
                // Detaches from the finished child so its later events no longer advance this
                // step.
                _currentStep.OnProgress -= _currentStep_OnProgress;
                _currentStep.OnFullfilled -= _currentStep_OnFullfilled;
            }

            // Children that are already fulfilled are skipped, so a partly completed sequence
            // resumes at the first open child.
            TutorialStep nextStep = Steps.FirstOrDefault(step => !step.Fulfilled);

            if (nextStep == null)
            {
                StepFulfilled();
            }
            else
            {
                _currentStep = nextStep;
                _currentStep.OnProgress += _currentStep_OnProgress;
                _currentStep.OnFullfilled += _currentStep_OnFullfilled;
                SetTutorialButtons(_currentStep.TutorialButtons);
                SetInactiveTutorialButtons(_currentStep.InactiveTutorialButtons);
                SetTexts(_currentStep.Headline, _currentStep.Text);
                _currentStep.Activate();
            }
        }

        void _currentStep_OnFullfilled(object sender, TutorialStepEventArgs args)
        {
            LoadNextStep();
        }

        void _currentStep_OnProgress(object sender, TutorialStepEventArgs args)
        {
            // Child progress is passed on without completing this step.
            SilentStepProgressed();
        }
    }
}
