/*
 * Central statistics contract. Registered IStatActionProviders answer action counts, named float
 * stats can be read, set, incremented or refreshed, and ITaskStats can be added.
 */
using GalsaNia.Quatatia.Modules.Tasks;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Statistics {
public interface IStatistics {
    void AddActionProvider(IStatActionProvider provider);
    int GetActionAmount(string action, int id);
    int GetActionAmount(string action, IEnumerable<int> ids);
    int GetActionSetAmount(string action);

    float GetStatValue(string statName);

    bool HasStat(string statName);

    void IncrementStat(string statName, float amount);

    void SetStat(string statName, float value);

    void RefreshStat(string statName);

    void AddTaskStat(ITaskStat stat);

    /// <summary>
    /// Same parameter list as ITaskHandler.CreateTask: a type string, a parameter array, the start
    /// count, the start progress and the target.
    /// </summary>
    ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target);
}
}
