/*
 * Kinds of tutorial conditions, numbered implicitly from WindowClosed at 0 to CardPlacementStarted
 * at 26.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial {
public enum TutorialConditionType {
    WindowClosed,
    WindowOpened,
    PopupClosed,
    PopupOpened,
    TutorialButtonClicked,
    TutorialButtonActive,
    PinClicked,
    StoryTaskActive,
    StoryTaskDone,
    StorySubTaskDone,
    CollectProduct,
    HaveProduct,
    TutorialFinished,
    EmployeesAssigned,
    EntityInPark,
    PinVisible,
    BuyCard,
    BuildCard,
    BuildAllCardsInLibrary,
    SelectCard,
    CardInLibrary,
    ExtendPark,
    BoosterCardRevealed,
    MiniTasksCompleted,
    ContextMenuOpened,
    ContextMenuClosed,
    /// <summary>
    /// Adding a member anywhere but after this one shifts the numbers of all members after it,
    /// which matters wherever the values are stored as integers.
    /// </summary>
    CardPlacementStarted
}
}
