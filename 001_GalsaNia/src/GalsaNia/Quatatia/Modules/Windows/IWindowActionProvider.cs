/*
 * Accepts a window action whose type is constrained to BaseWindowAction.
 */
namespace GalsaNia.Quatatia.Modules.Windows
{
    public interface IWindowActionProvider<WindowActionType> where WindowActionType : BaseWindowAction
    {
        void SetWindowAction(WindowActionType action);
    }
}
