namespace GalsaNia.Quatatia.Modules.Tasks {
public interface IUserMiniTask {
    int Id { get; set; }
    IMiniTask TaskTemplate { get; set; }

    /// <summary>
    /// Liefert die mit der Aufgabe assozierter Task, sofern verfügbar.
    /// </summary>
    ITask Task { get; set; }

    /// <summary>
    /// ServerCount and Evaluating are held separately from Task's own progress.
    /// </summary>
    float ServerCount { get; set; }
    bool Evaluating { get; set; }
}
}
