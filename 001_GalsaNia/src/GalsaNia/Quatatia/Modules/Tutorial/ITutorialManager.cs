/*
 * Tutorial coordinator contract: reports initialization and in-tutorial state, keeps executers per
 * FulfilledActionType, exposes the active tutorial and finish checks by string id, and holds a
 * Navigator.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public interface ITutorialManager
    {
        bool TutorialsInitialized { get; }
        bool InTutorial { get; }

        void RegisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action);
        void DeregisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action);

        ITutorial GetActiveTutorial();

        bool IsTutorialFinished(string tutorialId);

        GalsaNia.Quatatia.Navigator Navigator { get; set; }

        void ReregisterTutorialUserAndLogin();

        void FinishAllTutorials();
    }
}
