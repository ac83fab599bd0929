/*
 * Construction state for a park object. Completion and acceleration times are settable DeltaTimes,
 * the acceleration bonus and interval are read-only ints, and Completed is the only settable flag.
 */
using GalsaNia.Quatatia.ValueObjects;
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IConstructionData : IVOParkObject {
        DeltaTime CompletionTime {
            get;
            set;
        }

        DeltaTime AccelerationTime {
            get;
            set;
        }

        int AccelerationBonus {
            get;
        }

        int AccelerationInterval {
            get;
        }

        bool UnderConstruction {
            get;
        }

        bool MayAccelerate {
            get;
        }

        bool Completed {
            get;
            set;
        }
    }
}
