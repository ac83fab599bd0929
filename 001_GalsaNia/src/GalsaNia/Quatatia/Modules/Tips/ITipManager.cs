using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tips {
/// <summary>
/// No access modifier, so this interface is internal to its assembly.
/// </summary>
interface ITipManager {
    IEnumerable<ITip> GetTips();
}
}
