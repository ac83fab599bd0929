/*
 * Step actions: focus or highlight an entity, set interactable entities, focus a cell, or set the
 * allowed input type.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial {
public enum TutorialStepActionType {
    FocusEntity,
    HighlightEntity,
    SetInteractableEntities,
    FocusCell,
    SetAllowedInputType
}
}
