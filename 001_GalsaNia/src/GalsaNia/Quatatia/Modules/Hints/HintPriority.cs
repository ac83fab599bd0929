/*
 * Orders hint priorities numerically, from Low at 0 up to Tutorial at 3.
 */
namespace GalsaNia.Quatatia.Modules.Hints
{
    public enum HintPriority
    {
        Low = 0,
        Normal = 1,
        Important = 2,
        Tutorial = 3
    }
}
