/*
 * Tutorial contract: steps and fulfilled actions are set in, Activate and DeActivate switch it,
 * and events report progress, step fulfilment, step progress, text changes and finish.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Modules.Tutorial {
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;

public interface ITutorial {
    event TutorialProgressed OnProgress;
    event TutorialStepFulfilled OnStepFulfilled;
    event TutorialStepProgressed OnStepProgressed;
    event TutorialTextChanged OnTextChanged;
    event TutorialFinished OnFinish;

    TutorialStep CurrentStep { get; }
    /// <summary>
    /// Fulfilled has a setter, while IsActive and Paused are read-only and left to the
    /// implementation.
    /// </summary>
    bool Fulfilled { get; set; }
    bool IsActive { get; }
    bool Paused { get; }

    string Name { get; }
    IEnumerable<TutorialFulfilledAction> FulfilledActions { get; }
    IEnumerable<string> Rewards { get; }

    void Activate();

    void DeActivate();

    void SetFulfilledActions(IEnumerable<TutorialFulfilledAction> actions);

    void SetTutorialSteps(IEnumerable<TutorialStep> tutorialSteps);
}
}
