/*
 * A single runnable action with a parameterless Do method.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    public interface ITaskAction
    {
        void Do();
    }
}
