/*
 * Internal by default because it has no access modifier; extends IGraphLoader and lists tips.
 */
using System.Collections.Generic;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tips {
interface ITipManager : IGraphLoader {
    IEnumerable<ITip> GetTips();
}
}
