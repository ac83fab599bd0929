/*
 * Declares an entity module that reports needs by job type, happiness, age, position and the need
 * shown in its bubble.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Needs
{
	public interface INeedProvider : IGameEntityModule
    {
        JobType BubbleNeed { get; set; }
        bool HasTargetNeed ();
        float GetNeedValue (JobType need);
        float GetHappyness ();
        int Age { get; set; }
        float GetYLocation ();
        float GetXLocation ();
    }
}
