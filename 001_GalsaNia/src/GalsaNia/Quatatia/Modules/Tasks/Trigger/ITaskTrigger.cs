/*
 * A removable trigger holding a settable no-argument TriggerCallback.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public interface ITaskTrigger
    {
        TriggerCallback OnTrigger { get; set; }
        void Remove();
    }

    public delegate void TriggerCallback();
}
