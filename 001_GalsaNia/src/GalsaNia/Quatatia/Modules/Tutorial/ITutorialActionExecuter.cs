/*
 * Runs a TutorialFulfilledAction and is registered per FulfilledActionType with the tutorial
 * manager.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial {
public interface ITutorialActionExecuter {
    void ExecuteAction(TutorialFulfilledAction action);
}
}
