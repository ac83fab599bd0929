using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;

namespace GalsaNia.Quatatia.Modules.Tasks {
/// <summary>
/// The action a task runs. DoAction runs it only if one is present, so Action may be null.
/// </summary>
public delegate void DoTaskAction(ITask task);

/// <summary>
/// A trackable goal. Progress and fulfilment are reported through the two events below.
/// </summary>
public interface ITask {
    event TaskProgress OnTaskProgress;
    /// <summary>
    /// The event and delegate names keep the "Fullfilled" spelling; references must use it exactly.
    /// </summary>
    event TaskFullfilled OnTaskFullfilled;

    void AddTrigger(ITaskTrigger trigger);

    /// <summary>
    /// Setzt die Aufgabe auf "Erledigt" und wickelt alle Achievements ab.
    /// </summary>
    void Done();

    /// <summary>
    /// Updatet den tatsächlichen Progress, und führt in beliebigen Zeitabständen Achievement-Updates durch.
    /// </summary>
    void UpdateProgress(float newProgress);

    /// <summary>
    /// Führt die Action der Aufgabe aus, sofern vorhanden
    /// </summary>
    void DoAction();

    string TaskString { get; set; }
    DoTaskAction Action { get; set; }
    /// <summary>
    /// CurrentProgress and Target are floats; ProgressPercent expresses one relative to the other.
    /// </summary>
    float CurrentProgress { get; }
    string ProgressText { get; }
    float Target { get; }
    /// <summary>
    /// IsFinished is settable, separately from Done.
    /// </summary>
    bool IsFinished { get; set; }
    float ProgressPercent { get; }
    ITaskIconProvider IconProvider { get; set; }
}
}
