/*
 * Tutorial condition contract with an id, integer progress, fulfilled state, progress and
 * fulfilled events, and activate and deactivate calls.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions {
using System;

public delegate void ConditionProgressed(object sender, ConditionEventArgs args);

public delegate void ConditionFullfilled(object sender, ConditionEventArgs args);

public interface ICondition {
    event ConditionProgressed OnProgress;
    event ConditionFullfilled OnFullfilled;

    int Id { get; }

    int Progress { get; set; }
    bool Fulfilled { get; set; }

    void Activate();

    void DeActivate();
}
}
