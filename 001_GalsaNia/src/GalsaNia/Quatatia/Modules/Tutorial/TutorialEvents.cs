/*
 * Five tutorial event delegates with one shared signature, a sender plus TutorialEventArgs, used
 * by the events on ITutorial.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public delegate void TutorialProgressed(object sender, TutorialEventArgs args);
    public delegate void TutorialStepFulfilled(object sender, TutorialEventArgs args);
    public delegate void TutorialStepProgressed(object sender, TutorialEventArgs args);
    public delegate void TutorialTextChanged(object sender, TutorialEventArgs args);
    public delegate void TutorialFinished(object sender, TutorialEventArgs args);
}
