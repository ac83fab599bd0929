/*
 * Actions a tutorial can run when fulfilled: GenerateTasks at 0 or ShowHint at 1.
 */
using GalsaNia.Core.Game;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tutorial {
public enum FulfilledActionType {
    GenerateTasks = 0,
    ShowHint = 1,
}
}
